/*
 * Offers any non-Fortress, non-Bazooka unit with a path a move toward a target tile. General
 * priority is always 3 and the modifier 0, so only path length separates the candidates.
 */
using NetworkedCombatEngine;
using MonsterBallModel;

namespace MonsterBallAI
{
	public class SecretTileTask: UnitTask
	{
	    public SecretTileTask(Target target) : base(target)
		{
		}
		
		public override double GetGeneralPriority()
		{
			return 3.0;
		}
		
		public override bool IsSuitable(MonsterBallUnit unit)
	    {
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
				// Example: at distance 3 the score is (6 - 3 + 0) / 3 = 1.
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
