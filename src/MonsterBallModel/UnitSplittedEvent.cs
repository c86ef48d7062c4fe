/*
 * Result event for a unit split, keeping the original and new unit ids, the size, the split tile
 * id and a clone flag. The two constructors differ in whether a split tile is given, and
 * AfterMerge tells them apart.
 */
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class UnitSplittedEvent : BaseEvent, IResultEvent
	{
		[ModelField]
		protected bool clone = false;
		
		[ModelField]
		protected int unitId = -1;
		[ModelField]
		protected int newUnitId = -1;
		[ModelField]
		protected int splitTileId = -1;
		[ModelField]
		protected int size = -1;
		
		public UnitSplittedEvent( )
		{}
		public UnitSplittedEvent( MonsterBallUnit unit, MonsterBallUnit newUnit, int size, MBTileModel splitTile, bool clone )
		{
			unitId = unit.Id;
			newUnitId = newUnit.Id;
			splitTileId = splitTile.Id;
			this.size = size;
			this.clone = clone;
		}
		/// <summary>
		/// Form without a tile: splitTileId is -1 and clone keeps its default of false, which makes
		/// AfterMerge true.
		/// </summary>
		public UnitSplittedEvent( MonsterBallUnit unit, MonsterBallUnit newUnit, int size  )
		{
			unitId = unit.Id;
			newUnitId = newUnit.Id;
			this.size = size;
			splitTileId = -1;
		}
		/// <summary>
		/// This is true whenever splitTileId is -1, including after the setter stores -1 or on a
		/// default-constructed event.
		/// </summary>
		public bool AfterMerge
		{
		 get { return splitTileId == -1; }
		}
		public MonsterBallUnit Unit
		{
			get
			{ return (Combat.Model as MBModel).GetUnit( unitId ); }
		}
		public MonsterBallUnit NewUnit
		{
			get
			{ return (Combat.Model as MBModel).GetUnit( newUnitId ); }
		}
		public int SplitTileId
		{
			get { return splitTileId; }
			set { splitTileId = value; }
		}
		public int Size
		{
			get { return size; }
			set { size = value; }
		}
		public bool Clone
		{
			get { return clone; }
			set { clone = value; }
		}
	}
}
