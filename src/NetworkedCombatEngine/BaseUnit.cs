/*
 * A combat unit whose serialized fields hold life, action points, owner id and tile id. Spending
 * AP goes through APSetter, which only allows decreases and hands the difference to ProcessAPLoss.
 * In virtual mode that loss is added to the ActionResolver's cost tally; otherwise it is queued on
 * the TurnController. ResetAP restores maxAP and then calls the OnAPReset hook for subclasses.
 */
using System;
using ActiveModel;

namespace NetworkedCombatEngine
{
	public class BaseUnit : BaseModel, IUnit
	{
		[ModelField] protected int life;
		[ModelField] protected int ap;
		[ModelField] protected int maxAP;
		[ModelField] protected int id=-1;
		[ModelField] protected string name="";
		[ModelField] protected int ownerId=-1;
		[ModelField] protected int tileId=-1;

		public BaseUnit()
		{
		}

		public BaseUnit(int id, string name, int life, int maxAP, int ownerId)
		{
			this.id=id;
			this.name=name;
			this.life=life;
			this.ownerId=ownerId;
			this.maxAP=maxAP;
		}

		public int TileId
		{
			get { return tileId; }
			set { tileId=value; }
		}

		public string Name
		{
			get { return name; }
			set { name=value; }
		}

		public int Life
		{
			get { return life; }
			set { life=value; }
		}

		public int Id
		{
			get { return id; }
			set { id=value; }
		}

		public bool IsDead()
		{
			return life <= 0;
		}

		public bool IsFree()
		{
			return tileId == -1;
		}
		
		public void KillUnit()
		{
			this.life=0;
		}

		public bool CanGo()
		{
			// In virtual mode every unit may act, and the turn checks are skipped.
			return Combat.ActionResolver.VirtualMode ||
				Combat.TurnController.UnitCanGo(this);
		}

		// unit ap cannot be more then player
		public int AP
		{
            // Capped by the owner's AP: with 5 personal AP and an owner at 3, this reads 3.
            get { return Math.Min(this.ap, this.Owner.AP); }
			set { APSetter(value, true); }
		}

		public int PersonalAP
		{
			get { return this.ap; }
			set { APSetter(value, false); }
		}
		
		// Used by TurnController
		public void SetAP(int ap)
		{
			this.ap=ap;
		}
		
		public void ResetAP(bool nextTurn)
		{
			this.ap=maxAP;
			OnAPReset(nextTurn);
		}

		public virtual void OnAPReset(bool nextTurn)
		{
		}

		/// <summary>
		/// Writes to dead units are ignored, and any increase throws. Lowering AP from 3 to 1
		/// stores 1 and reports a loss of 2.
		/// </summary>
		private void APSetter(int val, bool removePlayerAP)
		{
			if(this.IsDead())
				return;

			int oldAP=removePlayerAP ? this.AP : this.PersonalAP;
			if(val <= oldAP)
			{
				this.ap=val;

				int dif=oldAP - val;
				this.ProcessAPLoss(dif, removePlayerAP);
			}
			else
				throw new Exception("You cannot increase the AP of units now!");
		}

		private void ProcessAPLoss(int count, bool removePlayerAP)
		{
			if(!Combat.ActionResolver.VirtualMode)
				Combat.TurnController.UnitRemoveAPQueued(this, count, removePlayerAP);
			else
			{
				if(removePlayerAP)
					Combat.ActionResolver.VirtualActionCost+=count;

				// Under one-unit-per-turn the cost becomes the owner's whole MaxAP, replacing any
				// amount just added.
				if(Combat.TurnController.OneUnitPerTurn)
					Combat.ActionResolver.VirtualActionCost=this.Owner.MaxAP;
			}
		}

		public int MaxAP
		{
			get { return this.maxAP; }
		}

		public Player Owner
		{
			get { return Combat.PlayerManager.GetPlayerById(ownerId); }
		}

		public int OwnerId
		{
			get { return ownerId; }
		}
	}
}
