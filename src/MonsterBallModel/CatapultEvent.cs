/*
 * Result event for a catapult action, kept as ids for the acting unit, the tile, the catapult tile
 * and the target unit, plus the target tile's TileType as an int. The object getters resolve those
 * ids through the current combat model and its grid on each read, while the int getters return the
 * raw ids.
 */
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class CatapultEvent : BaseEvent, IResultEvent
	{
		[ModelField]
		protected int tileType = 0;
		[ModelField]
		protected int tileId = -1;
		[ModelField]
		protected int catapultId = -1;
		[ModelField]
		protected int unitId = -1;
		[ModelField]
		protected int targetUnitId = -1;
		public CatapultEvent( )
		{}
		/// <summary>
		/// Short form: catapultId and targetUnitId stay at -1, so readers can tell this form apart
		/// by those ids.
		/// </summary>
		public CatapultEvent( int unitId, int tileId, TileType tileType )
		{
			this.unitId = unitId;
			this.tileId = tileId;
			catapultId = -1;
			targetUnitId = -1;
			this.tileType = (int)tileType;
		}
		/// <summary>
		/// Full form, which also records the catapult tile id and the target unit id.
		/// </summary>
		public CatapultEvent( int unitId, int tileId, TileType tileType, int catapultId, int targetUnitId )
		{
			this.unitId = unitId;
			this.tileId = tileId;
			this.catapultId = catapultId;
			this.targetUnitId = targetUnitId;
			this.tileType = (int)tileType;
		}
		public TileType TargetTileType
		{
			get { return (TileType)tileType; }
		}
		public MonsterBallUnit Unit
		{
			get
			{ return (Combat.Model as MBModel).GetUnit( unitId ); }
		}
		public MonsterBallUnit TargetUnit
		{
			get
			{ return (Combat.Model as MBModel).GetUnit( targetUnitId ); }
		}
		public MBTileModel Tile
		{
			get
			{ return (Combat.Model as MBModel).Grid.GetTile( tileId ) as MBTileModel; }
		}
		public MBTileModel Catapult
		{
			get
			{ return (Combat.Model as MBModel).Grid.GetTile( catapultId ) as MBTileModel; }
		}
		public int UnitId
		{
			get
			{ return unitId; }
		}
		public int TargetUnitId
		{
			get
			{ return targetUnitId; }
		}
		public int TileId
		{
			get
			{ return tileId; }
		}
		public int CatapultId
		{
			get
			{ return catapultId; }
		}
	}
}
