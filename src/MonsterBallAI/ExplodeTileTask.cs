/*
 * Rates a move onto a target tile by the balance of units within two tiles of it. The constructor
 * counts the non-White units around the tile for each side along with their total life. It drops
 * the task when the AI has more units there than the enemy. Otherwise it fixes one modifier that
 * GetPriorityModifier returns for every unit.
 */
using NetworkedCombatEngine;
using MonsterBallModel;

namespace MonsterBallAI
{
	public class ExplodeTileTask: UnitTask
	{
		bool valid;
		double modifier;
		
	    public ExplodeTileTask(Target target) : base(target)
		{
			int enemyLife = 0;
			int enemyCount = 0;
			int myLife = 0;
			int myCount = 0;
			
			MBModel model = AIHelper.AI.Model;
			TileModel[] near = AIHelper.GetTilesInRange(target.Tile, 2);
			foreach (TileModel tile in near)
			{
				MBTileModel mbTile = (MBTileModel)tile;
				if (!mbTile.IsEmpty())
				{
					MonsterBallUnit tileUnit = model.GetUnit(mbTile.UnitId);
					if (tileUnit.Mode != MonsterBallUnitMode.White)
					{
						if (tileUnit.OwnerId == AIHelper.AI.Player.Id)
						{
							myCount++;
							myLife += tileUnit.Life;
						}
						else
						{
							enemyCount++;
							enemyLife += tileUnit.Life;
						}
					}
				}
			}
			
			if (myCount > enemyCount)
			{
				valid = false;
			}
			else
			{
				valid = true;
				// Example: enemy life 15 against own life 3 gives 12 / 5.0 = 2.4, then +7 below
				// because the gap exceeds 10.
				modifier = (enemyLife - myLife) / 5.0;
				if (enemyLife - myLife > 10)
				{
					modifier += 7;
				}
				// Adds 10 when every enemy on the board stands in this range.
				if (enemyCount == AIHelper.EnemyUnitsCount)
				{
					modifier += 10;
				}
			}
		}
		
		public override double GetGeneralPriority()
		{
			if (AIHelper.EnemyUnitsCount == 1)
			{
				// A lower general priority raises the score: with one enemy left the numerator is
				// 6 + 2 + modifier instead of 6 - 3 + modifier.
				return -2.0;
			}
			return 3.0;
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
			return modifier;
	    }
	}
}
