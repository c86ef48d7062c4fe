using System;
using System.Collections;
using ActiveModel;
using NetworkedCombatEngine.Common;

namespace NetworkedCombatEngine
{
	/// <summary>
	/// The hex grid: M rows of N tiles, odd rows shifted by half a tile. Tile id is i*N+j.
	/// </summary>
	public class GridModel : BaseModel
	{
		[ModelField]
		protected int m;
		[ModelField]
		protected int n;
		[ModelArray]
		protected ArrayList tiles=new ArrayList();

		public GridModel()
		{
		}

		public int M
		{
			get { return m; }
			set { m=value; }
		}

		public int N
		{
			get { return n; }
			set { n=value; }
		}

		public ArrayList Tiles
		{
			get { return tiles; }
			set { tiles=value; }
		}

		public int Count
		{
			get { return tiles.Count; }
		}

		public void Init(int m, int n, System.Type tileType)
		{
			this.m=m;
			this.n=n;
			tiles=new ArrayList();
			for(int i=0;i<m;i++)
			{
				for(int j=0;j<n;j++)
				{
					TileModel tile=Activator.CreateInstance(tileType) as TileModel;
					tile.Id=i * n + j;
					tile.IPos=i;
					tile.JPos=j;
					tile.UnitId=-1;
					tiles.Add(tile);
				}
			}
			SetLinks();
		}

		public TileModel GetTile(int id)
		{
			if(id < 0 || id >= tiles.Count)
				return null;

			return tiles[id] as TileModel;
		}

		public TileModel GetTile(int i, int j)
		{
			if(i < 0 || i >= m || j < 0 || j >= n)
				return null;

			return tiles[i * n + j] as TileModel;
		}

		public TileModel GetLeft(TileModel tile)
		{
			return GetTile(tile.IPos, tile.JPos - 1);
		}

		public TileModel GetRight(TileModel tile)
		{
			return GetTile(tile.IPos, tile.JPos + 1);
		}

		// links the tiles to the grid again (after the grid is rebuilt from XML)
		public void SetLinks()
		{
			foreach(TileModel tile in tiles)
				tile.Grid=this;
		}

		public ITile[] GetAllITiles()
		{
			ITile[] all=new ITile[tiles.Count];
			tiles.CopyTo(all);
			return all;
		}

		// hex distance through cube coordinates of the odd-row layout
		public static int HexPointDistance(TileModel t1, TileModel t2)
		{
			int x1=t1.JPos - (t1.IPos - (t1.IPos & 1)) / 2;
			int x2=t2.JPos - (t2.IPos - (t2.IPos & 1)) / 2;
			int z1=t1.IPos;
			int z2=t2.IPos;
			int dx=Math.Abs(x1 - x2);
			int dz=Math.Abs(z1 - z2);
			int dy=Math.Abs((-x1 - z1) - (-x2 - z2));
			return Math.Max(dx, Math.Max(dy, dz));
		}
	}
}
