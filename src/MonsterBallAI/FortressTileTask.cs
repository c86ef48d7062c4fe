/*
 * Offers a move onto a target tile only while the tile is empty or holds a White unit and at least
 * one enemy is in Bazooka mode. Validity is decided once in the constructor. After that the task
 * works like the other tile tasks, with general priority 4 and no per-unit modifier.
 */
using NetworkedCombatEngine;
using MonsterBallModel;

namespace MonsterBallAI
{
	public class FortressTileTask: UnitTask
	{
		bool valid;
		
	    public FortressTileTask(Target target) : base(target)
		{
			valid = false;
			
			if (!target.Tile.IsEmpty())
			{
				MonsterBallUnit tileUnit = AIHelper.AI.Model.GetUnit(target.Tile.UnitId);
				if (tileUnit.Mode != MonsterBallUnitMode.White)
				{
					valid = false;
					return;
				}
			}
			
			// The loop keeps scanning after a match; a single Bazooka enemy is enough to set
			// valid.
			foreach (MonsterBallUnit enemy in AIHelper.EnemyUnits)
			{
				if (enemy.Mode == MonsterBallUnitMode.Bazooka)
				{
					valid = true;
				}
			}
		}
		
		public override double GetGeneralPriority()
		{
			return 4.0;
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
			
			cachedPath = AIHelper.GetPath(unit, taskTarget.Tile);
            if (cachedPath.Count > 0)
            {
				cachedDecisionTile = AIHelper.GetLongestTileToMove(cachedPath);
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
