/*
 * Moves one of the AI's units away from a threatening enemy unit, the task target. IsSuitable
 * triggers only when that enemy can kill the unit and survive, stands within 2 tiles and can reach
 * it. GetPossibleTilesToEscape collects the tiles within 2 that IsSafeTile accepts, each with a
 * priority, and sorts them highest first. FindTileToEscape takes the first one the unit can reach
 * and stores its priority in cachedModifier for GetPriorityModifier. The score therefore ignores
 * distance and depends on the last IsSuitable call.
 */
using System;
using System.Collections;
using NetworkedCombatEngine;
using MonsterBallModel;

namespace MonsterBallAI
{
	public class UnitDefenceTask: UnitTask
	{
		/// <summary>
		/// Set per unit by FindTileToEscape; it stays 0 when no escape tile is found.
		/// </summary>
		double cachedModifier;

		private class PriorityComparer : System.Collections.IComparer
		{
			/// <summary>
			/// The reversed comparison sorts doubles in descending order, e.g. 2.0, 0.5, 0.3.
			/// </summary>
			int System.Collections.IComparer.Compare(Object x, Object y)
			{
				double x1 = (double)x;
				double y1 = (double)y;
				return y1.CompareTo(x1);
			}
		}
		
	    public UnitDefenceTask(Target target) : base(target)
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
			
			// Enemies in Bazooka mode are never fled from.
			if (taskTarget.Unit.Mode == MonsterBallUnitMode.Bazooka)
			{
				return false;
			}
			
			if (AIHelper.UnitCanKillEnemyAndStayAlife(taskTarget.Unit, unit) && AIHelper.GetDistance(taskTarget.Unit, unit) <= 2 && AIHelper.CanReach(taskTarget.Unit, unit))
			{
		 		cachedDecisionTile = FindTileToEscape(unit);
		 		if (cachedDecisionTile != null)
		 		{
		 			cachedPath = null;
		 			cachedDistance = 0;
					return true;
				}
			}
			return false;
	    }
	    
	    MBTileModel FindTileToEscape(MonsterBallUnit unit)
	    {
			cachedModifier = 0.0;
			double[] priorities;
			MBTileModel[] tiles = GetPossibleTilesToEscape(unit, out priorities);
			
			for (int i = 0; i < tiles.Length; i++)
			{
				MBTileModel tile = tiles[i];
				if (AIHelper.CanReach(unit, tile))
				{
					cachedModifier = priorities[i];
					return tile;
				}
			}
			
			return null;
	    }
	    
	    MBTileModel[] GetPossibleTilesToEscape(MonsterBallUnit unit, out double[] priorities)
	    {
			MBModel model = AIHelper.AI.Model;
			TileModel tile = model.Grid.GetTile(unit.TileId);
			TileModel[] near = AIHelper.GetTilesInRange(tile, 2);
			ArrayList safeTiles = new ArrayList();
			ArrayList safePriorities = new ArrayList();
			
			foreach (MBTileModel nearTile in near)
			{
				double priority = 0.0;
				if (IsSafeTile(nearTile, unit, taskTarget.Unit, out priority))
				{
					safeTiles.Add(nearTile);
					safePriorities.Add(priority);
				}
			}
			
			MBTileModel[] result = new MBTileModel[safeTiles.Count];
			double[] priorityResult = new double[safeTiles.Count];
			for (int i = 0; i < safeTiles.Count; i++)
			{
				result[i] = (MBTileModel)safeTiles[i];
				priorityResult[i] = (double)safePriorities[i];
			}
            // Sorts the tiles in step with their priorities. Array.Sort is unstable, so tiles with
            // equal priority may come out in any order.
            Array.Sort(priorityResult, result, new PriorityComparer());
            priorities = priorityResult;
			return result;
	    }
	    
	    bool IsSafeTile(MBTileModel tile, MonsterBallUnit unit, MonsterBallUnit enemy, out double priority)
	    {
			priority = 0.0;
			MBModel model = AIHelper.AI.Model;
			
			if (!tile.IsEmpty())
			{
				MonsterBallUnit myUnit = model.GetUnit(tile.UnitId);
				// Merging onto a White or own non-Fortress unit counts as safe only if the merged
				// ball beats the enemy or, when doubled, trades with it.
				if ((myUnit.Mode == MonsterBallUnitMode.White || myUnit.OwnerId == AIHelper.AI.Player.Id) && myUnit.Mode != MonsterBallUnitMode.Fortress)
				{
					int resultBallLife;
					bool doubled;
					AIHelper.GetMergeResult(unit, myUnit, out resultBallLife, out doubled);
					if (AIHelper.FirstBallKillsSecond(resultBallLife, enemy.Life))
					{
						// Example: 3 own units, 2 enemies and a doubled merge give 1 + (3 - 2 + 1)
						// / 2.0 = 2.
						priority = 1.0 + (AIHelper.MyUnitsCount - AIHelper.EnemyUnitsCount + (doubled ? 1 : 0)) / 2.0;
						return true;
					}
					else if (doubled)
					{
						// A doubled merge that only trades both balls away is accepted at 0.5 less
						// than a winning merge.
						if (AIHelper.BothBallsAreKilled(resultBallLife, enemy.Life))
						{
							priority = 0.5 + (AIHelper.MyUnitsCount - AIHelper.EnemyUnitsCount + 1) / 2.0;
							return true;
						}
					}
				}
				return false;
			}
			
			// Order matters here. Explode tiles are always rejected, and Fortress, Clone and
			// Secret tiles are accepted before the danger check below runs.
			if (tile.Type == TileType.Explode)
			{
				return false;
			}
			
			if (tile.Type == TileType.Fortress)
			{
				priority = 0.5;
				return true;
			}
			
			if (tile.Type == TileType.Clone)
			{
				priority = 0.3;
				return true;
			}
			
			if (tile.Type == TileType.Secret)
			{
				priority = 0.2;
				return true;
			}
			
			if (DangerousEnemiesPresentNearTile(tile, unit, enemy))
			{
				return false;
			}
			
			// Any other tile type that passes the danger check keeps priority 0.
			if (tile.Type == TileType.Bazooka)
			{
				priority = 1.0;
			}
			if (tile.Type == TileType.ExtraTurn)
			{
				priority = 0.5;
			}
			
			return true;
		}
		
		/// <summary>
		/// True when a non-White enemy within 2 tiles of the tile is the threatening enemy itself,
		/// or can kill myUnit, survive and reach it.
		/// </summary>
		bool DangerousEnemiesPresentNearTile(MBTileModel tile, MonsterBallUnit myUnit, MonsterBallUnit enemy)
		{
			MBModel model = AIHelper.AI.Model;
			TileModel[] near = AIHelper.GetTilesInRange(tile, 2);
			
			foreach (TileModel nearTile in near)
			{
				if (!nearTile.IsEmpty())
				{
					MonsterBallUnit unit = model.GetUnit(nearTile.UnitId);
					if (unit.Mode == MonsterBallUnitMode.White || unit.OwnerId == AIHelper.AI.Player.Id)
					{
						continue;
					}
					
					if (unit.Id == enemy.Id)
					{
						return true;
					}
					
					if (AIHelper.UnitCanKillEnemyAndStayAlife(unit, myUnit) && AIHelper.CanReach(unit, myUnit))
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		public override double GetPriorityModifier(MonsterBallUnit unit, out bool countDistance)
	    {
			// The distance is 0 for this task, so the score is 6 - 2 + cachedModifier with no
			// division.
			countDistance = false;
			return cachedModifier;
	    }
	}
}
