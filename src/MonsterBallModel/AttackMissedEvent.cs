/*
 * Marker result event for a missed attack; it carries no data.
 */
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class AttackMissedEvent : BaseEvent, IResultEvent
	{
		public AttackMissedEvent( )
		{}
	}
}
