/*
 * Marker result event for a refused tile; it carries no data.
 */
using ActiveModel;
using NetworkedCombatEngine;


namespace	MonsterBallModel
{
	public class TileRefusedEvent	: BaseEvent, IResultEvent
	{
		public TileRefusedEvent( )
		{}
	}
}
