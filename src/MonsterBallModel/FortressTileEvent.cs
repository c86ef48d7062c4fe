/*
 * Result event for a fortress tile changing state: it stores the tile id and an activated flag,
 * and Tile is resolved through the current combat model's grid on each read.
 */
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class FortressTileEvent : BaseEvent, IResultEvent
	{
		[ModelField]
		protected bool activated = false;
		[ModelField]
		protected int tileId = -1;
		public FortressTileEvent( )
		{}
		public FortressTileEvent( TileModel tile, bool act )
		{
			activated = act;
			tileId = tile.Id;
		}
		public MBTileModel Tile
		{
			get
			{ return (Combat.Model as MBModel).Grid.GetTile( tileId ) as MBTileModel; }
		}
		public bool Activated
		{
			get
			{ return activated; }
		}
	}
}
