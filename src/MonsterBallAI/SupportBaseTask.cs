/*
 * Sends units toward a target tile when too few of the AI's units surround its base tile. The
 * constructor calls GetCurrentSupportSituation once; it sets valid and a modifier that is
 * subtracted from general priority 5. IsSuitable then fills the cached path, distance and decision
 * tile for units not already standing on the base.
 */
using NetworkedCombatEngine;
using MonsterBallModel;

namespace MonsterBallAI
{
	public class SupportBaseTask: UnitTask
	{
		bool valid;
		
		double generalPriorityModifier;

		public SupportBaseTask(Target target) : base(target)
		{
			generalPriorityModifier = GetCurrentSupportSituation(out valid);
		}
		
		public override double GetGeneralPriority()
		{
			return 5.0 - generalPriorityModifier;
		}
		
		/// <summary>
		/// Returns 40 when the base is empty or holds a White unit. General priority then becomes
		/// -35, so the score numerator is 41.
		/// </summary>
		double GetCurrentSupportSituation(out bool valid)
		{
			MBModel model = AIHelper.AI.Model;
			if (AIHelper.myBase.IsEmpty())
			{
				valid = true;
				return 40.0;
			}
			
			MonsterBallUnit unitInBase = model.GetUnit(AIHelper.myBase.UnitId);
			if (unitInBase.Mode == MonsterBallUnitMode.White)
			{
				valid = true;
				return 40.0;
			}
			
			TileModel[] near = AIHelper.GetTilesInRange(AIHelper.myBase, 1);
			// Starts at 1 for the unit in the base, whose owner is not checked.
			int count = 1;
			
			foreach (TileModel nearTile in near)
			{
				if (!nearTile.IsEmpty())
				{
					MonsterBallUnit unit = model.GetUnit(nearTile.UnitId);
					if (unit.OwnerId == AIHelper.AI.Player.Id)
					{
						count++;
					}
				}
			}
			
			// This is integer division: 7 units need 3. With 1 unit the need is 0, so an occupied
			// base then never makes the task valid.
			int needCountToSupport = AIHelper.MyUnitsCount / 2;
			
			if (count >= needCountToSupport)
			{
				valid = false;
				return 0.0;
			}
			else
			{
				valid = true;
				// Example: a need of 3 and a count of 2 give 0.1, making general priority 4.9.
				return (needCountToSupport - count) / 10.0;
			}
		}
		
		public override bool IsSuitable(MonsterBallUnit unit)
	    {
			if (!valid)
			{
				return false;
			}
			
			if (unit.Mode == MonsterBallUnitMode.Fortress || unit.Mode == MonsterBallUnitMode.Bazooka)
			{
				return false;
			}
			
			if (unit.TileId == AIHelper.myBase.Id)
			{
				return false;
			}
			
			cachedPath = AIHelper.GetPath(unit, taskTarget.Tile);
            if (cachedPath.Count > 0)
            {
				cachedDecisionTile = AIHelper.GetLongestTileToMove(cachedPath, true);
				if (cachedDecisionTile == null)
				{
					return false;
				}
				cachedDistance = cachedPath.Count - 1;
				return true;
			}
			return false;
		}
	    
	    public override double GetPriorityModifier(MonsterBallUnit unit, out bool countDistance)
	    {
			countDistance = true;
			return 0.0;
	    }
	}
}
