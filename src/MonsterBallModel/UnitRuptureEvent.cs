/*
 * Result event naming one unit by id for a rupture; Unit resolves it in the current combat model
 * when read.
 */
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class UnitRuptureEvent : BaseEvent, IResultEvent
	{
		[ModelField]
		private int unitId = 0;
		public UnitRuptureEvent( )
		{}
		public UnitRuptureEvent( MonsterBallUnit unit )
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
