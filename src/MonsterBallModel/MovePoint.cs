/*
 * Serializable model holding one tile id; the parameterless constructor sets it to -1 through the
 * property.
 */
using System;
using ActiveModel;

namespace	MonsterBallModel
{
	[Serializable]
	public class MovePoint : BaseModel
	{
		[ModelField]
		protected int tileId;
		public MovePoint( )
		{
			this.TileId = -1;
		}

		public MovePoint(int tileId)
		{
			this.TileId = tileId;
		}

		public int TileId
		{
			get
			{ return tileId; }
			set
			{ tileId = value; }
		}
	}
}
