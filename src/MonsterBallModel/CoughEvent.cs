/*
 * Result event naming one unit by id; unlike most events here, the id defaults to 0 rather than
 * -1.
 */
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class CoughEvent : BaseEvent, IResultEvent
	{
		[ModelField]
		private int unitId = 0;
		public CoughEvent( )
		{}
		public CoughEvent( MonsterBallUnit unit )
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
