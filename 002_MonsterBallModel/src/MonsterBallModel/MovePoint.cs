using ActiveModel;

namespace	MonsterBallModel
{
	public class MovePoint : BaseModel
	{
		[ModelField]
		protected int tileId;
		public MovePoint( )
		{}
		public int TileId
		{
			get
			{ return tileId; }
			set
			{ tileId = value; }
		}
	}
}
