using System.Collections;

namespace NetworkedCombatEngine
{
	/// <summary>
	/// The player gives the turn away.
	/// </summary>
	public class NextTurnAction : BaseAction
	{
		public NextTurnAction()
		{
		}

		public NextTurnAction(Player player) : base(player.Id)
		{
		}

		public override ArrayList Execute()
		{
			Player player=Combat.PlayerManager.GetPlayerById(senderId);
			if(!Combat.TurnController.PlayerCanGo(player))
				return null;

			Combat.TurnController.PlayerGivesTurnQueued();
			return new ArrayList();
		}
	}
}
