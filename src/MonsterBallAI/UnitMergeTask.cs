/*
 * Scores moving one of the AI's units onto another unit to merge them. IsSuitable rules out
 * self-merges, Fortress or Bazooka movers, Fortress targets and any ball at life 6, then finds a
 * path. GetMergeModifier then both decides suitability and stores cachedModifier. With general
 * priority 7 the score numerator is 6 - 7 + modifier, so a merge scores above zero only when its
 * modifier exceeds 1.
 */
using System;
using NetworkedCombatEngine;
using MonsterBallModel;

namespace MonsterBallAI
{
	public class UnitMergeTask: UnitTask
	{
		double cachedModifier;
		
	    public UnitMergeTask(Target target) : base(target)
		{
		}
		
		public override double GetGeneralPriority()
		{
			return 7.0;
		}
		
		public override bool IsSuitable(MonsterBallUnit unit)
	    {
			if (unit.Id == taskTarget.Unit.Id)
			{
				return false;
			}
			
			if (unit.Mode == MonsterBallUnitMode.Fortress || unit.Mode == MonsterBallUnitMode.Bazooka)
			{
				return false;
			}
			
			if (taskTarget.Unit.Mode == MonsterBallUnitMode.Fortress)
			{
				return false;
			}
			
			if (taskTarget.Unit.Life == 6 || unit.Life == 6)
			{
				return false;
			}
			
			cachedPath = AIHelper.GetPath(unit, taskTarget.Unit);
			if (cachedPath.Count > 0)
			{
				cachedDecisionTile = AIHelper.GetLongestTileToMove(cachedPath);
				if (cachedDecisionTile == null)
				{
					return false;
				}
				cachedDistance = cachedPath.Count - 1;
	            return GetMergeModifier(unit, taskTarget.Unit, out cachedModifier);
            }
            return false;
	    }
	    
	    public override double GetPriorityModifier(MonsterBallUnit unit, out bool countDistance)
	    {
			countDistance = true;
			return cachedModifier;
	    }
	    
	    bool GetMergeModifier(MonsterBallUnit unit1, MonsterBallUnit unit2, out double modifier)
	    {
			modifier = 0.0;
			int life1 = unit1.Life;
			int resultBallLife;
			bool doubled;
			
			MBTileModel unitTile = AIHelper.AI.Model.Grid.GetTile(unit2.TileId) as MBTileModel;
			
			AIHelper.GetMergeResult(unit1, unit2, out resultBallLife, out doubled);
			
			// Rejects merges that change the mover's life by at most 1.
			if (Math.Abs(resultBallLife - life1) <= 1)
			{
				return false;
			}
			
			// Without a doubled result, a side of two units does not merge while more than one
			// enemy remains.
			if (doubled == false && AIHelper.MyUnitsCount == 2 && AIHelper.EnemyUnitsCount > 1)
			{
				return false;
			}
			
			double offset = Math.Abs(6 - resultBallLife);
			
			// Reaching life 6 or more on a Base tile from below 6 earns 2 minus a tenth of the
			// distance from 6.
			if (unitTile.Type == TileType.Base && life1 < 6 && resultBallLife >= 6)
			{
				modifier = 2.0 - offset / 10.0;
			}
			else if (offset == 0)
			{
				modifier = 1.0;
				if (doubled)
				{
					modifier = 1.5;
				}
			}
			else if (offset == 1)
			{
				modifier = 0.8;
			}
			else if (offset == 2)
			{
				modifier = 0.5;
			}
			else
			{
				modifier = 0.0;
			}
			
			// Example: life 3 merging to 6, not doubled, with 3 units on each side gives 1.0 + 0 =
			// 1.0, a score numerator of 0.
			modifier += (AIHelper.MyUnitsCount - AIHelper.EnemyUnitsCount + (doubled ? 1 : 0)) / 2.0;
			
			return true;
	    }
	}
}
