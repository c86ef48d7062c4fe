/*
 * Result event for an accepted move, holding the list of move points and the target tile's
 * TileType as an int. The list passed in is stored as the same reference, not copied.
 */
using System.Collections;
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class MoveOKEvent : BaseEvent, IResultEvent
	{
		[ModelArray]
		protected ArrayList movePoints = null;
		[ModelField]
		protected int tileType = 0;
		public MoveOKEvent( )
		{}
		public MoveOKEvent( ArrayList movePoints, TileType targetTileType )
		{
			this.movePoints = movePoints;
			tileType = (int)targetTileType;
		}
		public TileType TargetTileType
		{
			get { return (TileType)tileType; }
		}
		public ArrayList MovePoints
		{
			get { return movePoints; }
			set { movePoints = value; }
		}
	}
}
