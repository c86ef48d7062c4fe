/*
 * Scores moving one of the AI's units onto a target tile when an enemy near that tile can be
 * killed by the mover. The constructor picks the living enemy closest to the tile once, skipping
 * free, White and Fortress units. If no such enemy exists, the task is marked invalid. IsSuitable
 * then fills the base class's cached path, distance and decision tile for a given unit, and
 * GetPriorityModifier rates that unit by whether it survives the kill.
 */
using NetworkedCombatEngine;
using MonsterBallModel;

namespace MonsterBallAI
{
	public class CatapultTileTask: UnitTask
	{
		MonsterBallUnit enemyUnit;
		bool valid;
		double generalPriorityModifier;

	    public CatapultTileTask(Target target) : base(target)
		{
			int minDistance = int.MaxValue;
			MonsterBallUnit resultUnit = null;
			
			MBModel model = AIHelper.AI.Model;
			foreach (MonsterBallUnit unit in AIHelper.EnemyUnits)
			{
				if (unit.IsDead() || unit.IsFree() || unit.Mode == MonsterBallUnitMode.White || unit.Mode == MonsterBallUnitMode.Fortress)
				{
					continue;
				}
				
				TileModel unitTile = model.Grid.GetTile(unit.TileId);
				int dist = unitTile.Distance(target.Tile);
				// The strict less-than keeps the first enemy found when two are equally close.
				if (dist < minDistance)
				{
					minDistance = dist;
					resultUnit = unit;
				}
			}
			
			if (resultUnit != null)
			{
				valid = true;
				enemyUnit = resultUnit;
				// Computed once here, so later changes to the enemy do not alter
				// GetGeneralPriority.
				generalPriorityModifier = AIHelper.ModifyAttackPriority(enemyUnit);
			}
			else
			{
				valid = false;
			}
		}
		
		public override double GetGeneralPriority()
		{
			return 1.0 - generalPriorityModifier;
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
			
			if (AIHelper.UnitCanKillEnemy(unit, enemyUnit))
			{
				cachedPath = AIHelper.GetPath(unit, taskTarget.Tile);
	            if (cachedPath.Count > 0)
	            {
					cachedDecisionTile = AIHelper.GetLongestTileToMove(cachedPath);
					if (cachedDecisionTile == null)
					{
						return false;
					}
					// A 4-tile path gives a distance of 3, which TaskAssignment uses as the score
					// divisor.
					cachedDistance = cachedPath.Count - 1;
					return true;
				}
			}
			return false;
	    }
	    
	    public override double GetPriorityModifier(MonsterBallUnit unit, out bool countDistance)
	    {
			countDistance = true;
			
			if (AIHelper.UnitCanKillEnemyAndStayAlife(unit, enemyUnit))
			{
				return 1.0;
			}
			
			if (AIHelper.MyUnitsCount > 1)
			{
				return -2.0;
			}
			
			// Returning -6 cancels MaxPriorityNumber in TaskAssignment's score, leaving only the
			// negated general priority.
			return -UnitTask.MaxPriorityNumber;
	    }
	}
}
