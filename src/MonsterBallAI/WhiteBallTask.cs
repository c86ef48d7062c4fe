/*
 * Sends any non-Fortress, non-Bazooka unit that can reach the target unit straight to that unit's
 * tile. It uses general priority 2 and a modifier of a tenth of the target's life, not divided by
 * distance.
 */
using NetworkedCombatEngine;
using MonsterBallModel;

namespace MonsterBallAI
{
	public class WhiteBallTask: UnitTask
	{
	    public WhiteBallTask(Target target) : base(target)
		{
		}
		
		public override double GetGeneralPriority()
		{
			return 2.0;
		}
		
		public override bool IsSuitable(MonsterBallUnit unit)
	    {
			if (unit.Mode == MonsterBallUnitMode.Fortress || unit.Mode == MonsterBallUnitMode.Bazooka)
			{
				return false;
			}
			
			if (AIHelper.CanReach(unit, taskTarget.Unit))
			{
				// cachedDistance and cachedPath are not set here; the score does not use distance.
				cachedDecisionTile = AIHelper.AI.Model.Grid.GetTile(taskTarget.Unit.TileId) as MBTileModel;
				return true;
			}
			return false;
	    }
	    
	    public override double GetPriorityModifier(MonsterBallUnit unit, out bool countDistance)
	    {
			countDistance = false;
			// Example: a target life of 4 gives 0.4 and a score of 6 - 2 + 0.4 = 4.4.
			return taskTarget.Unit.Life / 10.0;
	    }
	}
}
