/*
 * Result event recording a bazooka shot as attacker and defender ids, with no damage figures; both
 * getters look the units up in the current combat model on each read.
 */
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class BazookaEvent : BaseEvent, IResultEvent
	{
		[ModelField]
		protected int attackerId = -1;
		[ModelField]
		protected int defenderId = -1;
		public BazookaEvent( )
		{}
		public BazookaEvent( MonsterBallUnit attacker, MonsterBallUnit defender )
		{
			attackerId = attacker.Id;
			defenderId = defender.Id;
		}
		public MonsterBallUnit Defender
		{
			get
			{ return (Combat.Model as MBModel).GetUnit( defenderId ); }
		}
		public MonsterBallUnit Attacker
		{
			get
			{ return (Combat.Model as MBModel).GetUnit( attackerId ); }
		}
	}
}
