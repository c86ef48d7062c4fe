/*
 * Scores attacking an enemy unit. Bazooka-mode units qualify against any non-Fortress target and
 * aim straight at its tile, with no path or distance. Other units need AIHelper.UnitCanKillEnemy
 * and a path to the target. AIHelper.ModifyAttackPriority lowers the general priority for the
 * target, and it is computed once.
 */
using NetworkedCombatEngine;
using MonsterBallModel;

namespace MonsterBallAI
{
	public class UnitAttackTask: UnitTask
	{
		double generalPriorityModifier;
		
	    public UnitAttackTask(Target target) : base(target)
		{
			generalPriorityModifier = AIHelper.ModifyAttackPriority(target.Unit);
		}
		
		public override double GetGeneralPriority()
		{
			return 1.0 - generalPriorityModifier;
		}
		
		public override bool IsSuitable(MonsterBallUnit unit)
	    {
			if (taskTarget.Unit.Mode == MonsterBallUnitMode.Fortress || unit.Mode == MonsterBallUnitMode.Fortress)
			{
				return false;
			}
			
			if (unit.Mode == MonsterBallUnitMode.Bazooka)
			{
				// The modifier sets countDistance to false for Bazooka units, so the score never
				// divides by this 0.
				cachedPath = null;
				cachedDistance = 0;
				cachedDecisionTile = AIHelper.AI.Model.Grid.GetTile(taskTarget.Unit.TileId) as MBTileModel;
				return true;
			}
			
			if (AIHelper.UnitCanKillEnemy(unit, taskTarget.Unit))
			{
				cachedPath = AIHelper.GetPath(unit, taskTarget.Unit);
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
			}
			return false;
	    }
	    
	    public override double GetPriorityModifier(MonsterBallUnit unit, out bool countDistance)
	    {
			countDistance = true;
			
			if (unit.Mode == MonsterBallUnitMode.Bazooka)
			{
				// the rocket flies there: no distance to count
				countDistance = false;
				double result = 0.0;
				// Example: a Bazooka-mode target with life 5 gives 2 + 0.5 + 0.5 = 3.
				result = 2.0 + taskTarget.Unit.Life / 10.0;
				if (taskTarget.Unit.Mode ==  MonsterBallUnitMode.Bazooka)
				{
					result += 0.5;
				}
				return result;
			}
			
			if (AIHelper.UnitCanKillEnemyAndStayAlife(unit, taskTarget.Unit))
			{
				return 1.0;
			}
			
			if (AIHelper.MyUnitsCount > 1)
			{
				return -2.0;
			}
			
			// As in the catapult task, -6 cancels MaxPriorityNumber in the score.
			return -UnitTask.MaxPriorityNumber;
	    }
	}
}
