/*
 * Marker result event for a rejected move; it carries no data.
 */
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class MoveIllegalEvent : BaseEvent, IResultEvent
	{
		public MoveIllegalEvent( )
		{}
	}
}
