/*
 * Result event pairing a unit id with a TileType stored as an int; no tile id is kept, so only the
 * type can be read back.
 */
using System;
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class OnTileEvent : BaseEvent, IResultEvent
	{
		[ModelField]
		protected int tileType = 0;
		[ModelField]
		protected int unitId = -1;
		public OnTileEvent( )
		{}
		public OnTileEvent( MonsterBallUnit unit, TileType tileType )
		{
			unitId = unit.Id;
			this.tileType = (int)tileType;
		}
		public MonsterBallUnit Unit
		{
			get
			{ return (Combat.Model as MBModel).GetUnit( unitId ); }
		}
		public TileType Type
		{
			get
			{ return (TileType)tileType; }
		}
	}
}
