/*
 * Records one attack's outcome as plain numbers: the attacker and defender ids, the defender's
 * life before and after, and the AttackResult stored as an int. Attacker and Defender look the ids
 * up in the current combat model each time they are read, so they show that model's units rather
 * than the objects passed to the constructor.
 */
using ActiveModel;
using NetworkedCombatEngine;

namespace	MonsterBallModel
{
	public class AttackEvent : BaseEvent, IResultEvent
	{
		[ModelField]
		protected int result = 0;
		[ModelField]
		protected int attackerId = -1;
		[ModelField]
		protected int defenderId = -1;
		[ModelField]
		protected int lifeBefore = -1;
		[ModelField]
		protected int lifeAfter = -1;
		public AttackEvent( )
		{}
		public AttackEvent( MonsterBallUnit attacker, MonsterBallUnit defender, int lifeBefore, int lifeAfter, AttackResult result ) 
		{
			this.lifeBefore = lifeBefore;
			this.lifeAfter = lifeAfter;
			attackerId = attacker.Id;
			defenderId = defender.Id;
			// The enum is kept only as its numeric value, and Result casts it back on read.
			this.result = (int)result; 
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
		public AttackResult Result
		{
			get
			{ return (AttackResult)result; }
			set 
			{ result = (int)value; }
		}
		public int LifeBefore
		{
			get
			{ return lifeBefore; }
			set
			{ lifeBefore = value; }
		}
		public int LifeAfter
		{
			get
			{ return lifeAfter; }
			set
			{ lifeAfter = value; }
		}
	}
}
