/*
 * Wraps either a tile or a unit as what a task aims at; whichever constructor is used leaves the
 * other property null.
 */
using NetworkedCombatEngine;
using MonsterBallModel;

namespace MonsterBallAI
{
	public class Target
	{
		MBTileModel tile;
		MonsterBallUnit unit;
		
		public Target(MBTileModel tile)
		{
			this.tile = tile;
		}
		
		public Target(MonsterBallUnit unit)
		{
			this.unit = unit;
		}
		
		public MBTileModel Tile
		{
			get
			{
				return tile;
			}
		}
		
		public MonsterBallUnit Unit
		{
			get
			{
				return unit;
			}
		}
	}
}
