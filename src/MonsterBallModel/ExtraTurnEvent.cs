/*
 * Result event for an extra-turn tile, holding its id; TileId can be set, and Tile resolves
 * whatever id is current through the model's grid.
 */
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class ExtraTurnEvent : BaseEvent, IResultEvent
	{
		[ModelField]
		protected int tileId = -1;
		public ExtraTurnEvent( )
		{}
		public ExtraTurnEvent( MBTileModel tile )
		{
			tileId = tile.Id;
		}
		public int TileId
		{
			get
			{ return tileId; }
			set
			{ tileId = value; }
		}
		public MBTileModel Tile
		{
			get
			{ return (Combat.Model as MBModel).Grid.GetTile( tileId ) as MBTileModel; }
		}
	}
}
