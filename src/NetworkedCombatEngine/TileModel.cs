using System.Collections;
using ActiveModel;
using NetworkedCombatEngine.Common;

namespace NetworkedCombatEngine
{
	/// <summary>
	/// A tile of the grid: its place, its type, its tag and the unit on it (-1 when empty).
	/// </summary>
	public class TileModel : BaseModel, ITile
	{
		[ModelField]
		protected int id;
		[ModelField]
		protected int iPos;
		[ModelField]
		protected int jPos;
		[ModelField]
		protected int unitId=-1;
		[ModelField]
		protected int type;
		[ModelField]
		protected string tag="";

		// link to the grid, rebuilt by GridModel.SetLinks
		private GridModel grid;

		public TileModel()
		{
		}

		public int Id
		{
			get { return id; }
			set { id=value; }
		}

		public int IPos
		{
			get { return iPos; }
			set { iPos=value; }
		}

		public int JPos
		{
			get { return jPos; }
			set { jPos=value; }
		}

		public int UnitId
		{
			get { return unitId; }
			set { unitId=value; }
		}

		public string Tag
		{
			get { return tag; }
			set { tag=value; }
		}

		public int Type
		{
			get { return type; }
			set { type=value; }
		}

		public GridModel Grid
		{
			get { return grid; }
			set { grid=value; }
		}

		public bool IsEmpty()
		{
			return unitId == -1;
		}

		public void PoseUnit(BaseUnit unit)
		{
			unitId=unit.Id;
			unit.TileId=id;
		}

		public void RemoveUnit(BaseUnit unit)
		{
			unitId=-1;
			unit.TileId=-1;
		}

		public int Distance(TileModel tile)
		{
			return GridModel.HexPointDistance(this, tile);
		}

		public ArrayList GetNeighbours()
		{
			ArrayList neighbours=new ArrayList();
			int mod=iPos % 2;
			AddNeighbour(neighbours, iPos, jPos - 1);
			AddNeighbour(neighbours, iPos, jPos + 1);
			AddNeighbour(neighbours, iPos - 1, jPos - 1 + mod);
			AddNeighbour(neighbours, iPos - 1, jPos + mod);
			AddNeighbour(neighbours, iPos + 1, jPos - 1 + mod);
			AddNeighbour(neighbours, iPos + 1, jPos + mod);
			return neighbours;
		}

		private void AddNeighbour(ArrayList neighbours, int i, int j)
		{
			TileModel tile=grid.GetTile(i, j);
			if(tile != null)
				neighbours.Add(tile);
		}
	}
}
