/*
 * Grid coordinate used to step between six neighbours whose offsets depend on row parity. Shared
 * static state holds busyTiles (positions added), modelTiles (those inside the grid) and arrow (a
 * counter cycling from 0 to 5). Equals compares coordinates, so ArrayList.Contains finds
 * positions. The static lists persist between uses until Clear is called.
 */
using System;
using System.Collections;

namespace	MonsterBallModel
{
	public class VirtualTile 
	{
		public int i = 0;
		public int j = 0;
		public VirtualTile( int i, int j )
		{
			this.i = i;
			this.j = j;
		} 
		public VirtualTile( MBTileModel tile )
		{
			i = tile.IPos;
			j = tile.JPos;
		}
		
		public static ArrayList busyTiles = new ArrayList();
		public static ArrayList modelTiles = new ArrayList();
		public static int arrow = 0;
		
		public VirtualTile Get0()
		{
			return new VirtualTile( i, j - 1 );
		}
		/// <summary>
		/// Diagonal neighbours depend on row parity: for odd i they fall at j and j+1, for even i
		/// at j-1 and j. Example: from (3,5) Get1 gives (2,5), and from (4,5) it gives (3,4).
		/// </summary>
		public VirtualTile Get1()
		{
			if ( i % 2 != 0 )
				return new VirtualTile( i - 1, j );
			else
				return new VirtualTile( i - 1, j - 1 );
		}
		public VirtualTile Get2()
		{
			if ( i % 2 != 0 )
				return new VirtualTile( i - 1, j + 1 );
			else
				return new VirtualTile( i - 1, j );
		}
		public VirtualTile Get3()
		{
			return new VirtualTile( i, j + 1 );
		}
		public VirtualTile Get4()
		{
			if ( i %2 != 0 )
				return new VirtualTile( i + 1, j + 1 );
			else
				return new VirtualTile( i + 1, j );
		}
		public VirtualTile Get5()
		{
			if ( i % 2 != 0 )
				return new VirtualTile( i + 1, j );
			else
				return new VirtualTile( i + 1, j - 1 );
		}
		/// <summary>
		/// Directions 0 to 5 map to Get0 through Get5, and any other number gives null.
		/// </summary>
		public VirtualTile Get( int num )
		{
			switch( num )
			{
				case 0:	return Get0( );
				case 1:	return Get1( );
				case 2:	return Get2( );
				case 3:	return Get3( );
				case 4:	return Get4( );
				case 5:	return Get5( );
				default: return null;
					
			}
		}
		public bool IsAppropriate( MBModel model, int playerId, MBTileModel exceptTile )
		{
			return IsModelTile( model ) && MBActionHelper.IsAppropriateTileForSplit( model, GetModel( model ), playerId, exceptTile );
		}
		/// <summary>
		/// Checks all six neighbours against busyTiles; Contains matches here because Equals
		/// compares coordinates.
		/// </summary>
		public bool HasBusyNeighbour( )
		{
			for ( int i = 0; i < 6; i++ )
				if ( busyTiles.Contains( Get( i ) ) )
					return true;
			return false;
		}
		public MBTileModel GetModel( MBModel model )
		{
			return model.Grid.GetTile( i, j ) as MBTileModel;
		}
		public override bool Equals( object obj )
		{
			VirtualTile tile = obj as VirtualTile;
			return tile.i == i && tile.j == j;
		}
		public override int GetHashCode()
		{
			return (i * 10 + j);
		}
		public static void Clear( )
		{
			busyTiles.Clear( );
			modelTiles.Clear( );
		}
		public static void TurnArrow( )
		{
			++arrow;
			if ( arrow > 5 )
			 arrow = 0;
		}
		/// <summary>
		/// Returns false once modelTiles has as many entries as the grid has tiles, and true
		/// otherwise; positions outside the grid are recorded as busy but not counted.
		/// </summary>
		public static bool AddBusy( VirtualTile tile, MBModel model )
		{
			busyTiles.Add( tile );
			if ( tile.IsModelTile( model ) )
				modelTiles.Add( tile );
			if ( modelTiles.Count == model.Grid.Tiles.Count )
				return false;
			return true;
		}
		private bool IsModelTile( MBModel model )
		{
			return ( i >= 0 && j >=0 && i < model.Grid.M && j < model.Grid.N );
		}
	}
}
