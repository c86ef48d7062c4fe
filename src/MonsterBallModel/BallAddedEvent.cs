/*
 * Result event naming, by id only, a unit that was added; Unit looks it up in the current combat
 * model.
 */
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class BallAddedEvent : BaseEvent, IResultEvent
	{
		[ModelField]
		private int unitId = -1;
		public BallAddedEvent( )
		{}
		public BallAddedEvent( MonsterBallUnit unit )
		{
			unitId = unit.Id;
		}
		public MonsterBallUnit Unit
		{
			get
			{ return (Combat.Model as MBModel).GetUnit( unitId ); }
		}
	}
}
