/*
 * Result event naming one sick unit by id; Unit resolves it in the current combat model when read.
 */
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class SicknessEvent : BaseEvent, IResultEvent
	{
		[ModelField]
		private int unitId = 0;
		public SicknessEvent( )
		{}
		public SicknessEvent( MonsterBallUnit unit )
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
