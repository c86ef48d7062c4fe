/*
 * Result event that records a turn change as the old and new player ids plus a forced flag.
 * OldPlayer and NewPlayer look the ids up through the PlayerManager on every read, and the
 * parameterless constructor leaves both ids at -1.
 */
namespace NetworkedCombatEngine
{
	public class NextTurnEvent : BaseEvent, IResultEvent
	{
		protected bool forced;

		protected int oldPlayerId=-1;
		protected int newPlayerId=-1;

		public NextTurnEvent()
		{
		}

		public NextTurnEvent(Player oldPlayer, Player newPlayer, bool forced)
		{
			this.oldPlayerId=oldPlayer.Id;
			this.newPlayerId=newPlayer.Id;
			this.forced=forced;
		}

		public int OldPlayerId
		{
			get { return this.oldPlayerId; }
			set { this.oldPlayerId=value; }
		}

		public int NewPlayerId
		{
			get { return this.newPlayerId; }
			set { this.newPlayerId=value; }
		}

		public bool Forced
		{
			get { return this.forced; }
			set { this.forced=value; }
		}

		public Player OldPlayer
		{
			get { return Combat.PlayerManager.GetPlayerById(this.oldPlayerId); }
		}

		public Player NewPlayer
		{
			get { return Combat.PlayerManager.GetPlayerById(this.newPlayerId); }
		}
	}
}
