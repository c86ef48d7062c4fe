/*
 * Offers a move onto a target tile to units with life above 1 that are not already standing on it.
 * The per-unit modifier rises in steps with the unit's life. It also adds the same outnumbered
 * bonus as the clone task.
 */
using NetworkedCombatEngine;
using MonsterBallModel;

namespace MonsterBallAI
{
	public class SplitTileTask: UnitTask
	{
	    public SplitTileTask(Target target) : base(target)
		{
		}
		
		public override double GetGeneralPriority()
		{
			return 4.0;
		}
		
		public override bool IsSuitable(MonsterBallUnit unit)
	    {
			if (unit.Mode == MonsterBallUnitMode.Fortress || unit.Mode == MonsterBallUnitMode.Bazooka)
			{
				return false;
			}
			
			// A unit with life 1 is never sent.
			if (unit.Life == 1)
			{
				return false;
			}
			
			if (unit.TileId == taskTarget.Tile.Id)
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
			double result = 0.0;
			// Life 9 or more gives 2 and life 7–8 gives 0.5. Lower life gives 0 for a lone unit
			// and -6 otherwise.
			if (unit.Life >= 9)
			{
				result = 2.0;
			}
			else if (unit.Life > 6)
			{
				result = 0.5;
			}
			else if (AIHelper.MyUnitsCount == 1)
			{
				result = 0.0;
			}
			else
			{
				result = -6.0;
			}
			
			if (AIHelper.EnemyUnitsCount > AIHelper.MyUnitsCount)
			{
				// Example: life 7 with 4 enemies and 2 own units gives 0.5 + 2 / 4.0 = 1.0.
				result += (AIHelper.EnemyUnitsCount - AIHelper.MyUnitsCount) / 4.0; 
			}
			
			countDistance = true;
			return result;
	    }
	}
}
