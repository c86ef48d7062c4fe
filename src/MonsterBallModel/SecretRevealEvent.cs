/*
 * Result event for a revealed secret tile. It stores the tile id and copies the tile's Type at
 * construction, so Type keeps that value even if the tile changes later.
 */
using System;
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class SecretRevealEvent : BaseEvent, IResultEvent
	{
		[ModelField]
		protected int tileType = 0;
		[ModelField]
		protected int tileId = -1;
		public SecretRevealEvent( )
		{}
		public SecretRevealEvent( MBTileModel tile )
		{
			tileId = tile.Id;
			Type = tile.Type;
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
		public TileType Type
		{
			get
			{ return (TileType)tileType; }
			set
			{ tileType = (int)value; }
		}
	}
}
