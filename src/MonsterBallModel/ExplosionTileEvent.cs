/*
 * Result event for an exploding tile that keeps the tile id and packs the affected units' ids into
 * one underscore-separated string. ExplodedUnits unpacks that string and looks each id up in the
 * current combat model, so it builds a fresh list on every read.
 */
using System;
using System.Collections;
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class ExplosionTileEvent : BaseEvent, IResultEvent
	{
		[ModelField]
		protected int tileId = -1;
		
		[ModelField]
		protected string explodedUnits = "";
		public ExplosionTileEvent( )
		{}
		public ExplosionTileEvent( MBTileModel tile, ArrayList units )
		{
			tileId = tile.Id;
			SetExplodedUnits( units );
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
		private void SetExplodedUnits( ArrayList units )
		{
			// Example: units with ids 101 and 205 become "101_205", because the separator is
			// written only between ids.
			explodedUnits = "";
			int i = 0;
			foreach ( MonsterBallUnit unit in units )
			{
				if ( i > 0 ) 
					explodedUnits += "_";
				explodedUnits += unit.Id.ToString( );
				++i;
			}
		}
		public ArrayList ExplodedUnits
		{
			get
			{
				ArrayList units = new ArrayList( );
				MBModel model = Combat.Model as MBModel;
				// RemoveEmptyEntries drops empty pieces, so an event with no units yields an empty
				// list.
				string[] ids = explodedUnits.Split( new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries );
				foreach ( string id in ids )
				{
					units.Add( model.GetUnit( Convert.ToInt32( id ) ) );
				}
				return units;
			}
		}
	}
}
