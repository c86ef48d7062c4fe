/*
 * Result event for a captured base, holding only the tile id; Tile resolves it through the current
 * model's grid and casts it to MBTileModel.
 */
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class BaseCaptureEvent : BaseEvent, IResultEvent
	{
		[ModelField]
		protected int tileId = -1;
		public BaseCaptureEvent( )
		{}
		public BaseCaptureEvent( MBTileModel tile )
		{
			tileId = tile.Id;
		}
		public MBTileModel Tile
		{
			get
			{ return (Combat.Model as MBModel).Grid.GetTile( tileId ) as MBTileModel; }
		}
		public int TileId
		{
			get
			{ return tileId; }
		}
	}
}
