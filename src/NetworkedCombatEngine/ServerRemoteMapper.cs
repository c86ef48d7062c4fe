/*
 * Registers the remote calls the server answers, keyed by name, and runs each one against the
 * shared Combat state. The sender's id arrives as the _ufrom argument and is used for permission
 * checks and to stamp incoming actions.
 */
using System.Collections;

namespace NetworkedCombatEngine
{
	public class ServerRemoteMapper : RemoteMapper
	{
		public ServerRemoteMapper()
		{
			Add("ServerStartTheGame", new InvokeMethod(this.ServerStartTheGame));
			Add("ServerRemovePlayer", new InvokeMethod(this.ServerRemovePlayer));
			Add("ServerARPerformAction", new InvokeMethod(this.ServerARPerformAction));
			Add("ServerSetPlayerReadyState", new InvokeMethod(this.ServerSetPlayerReadyState));
		}

		private void ServerRemovePlayer(Hashtable args)
		{
			// Allowed when the sender is the combat owner or is removing itself.
			if(Combat.OwnerId == GetInt(args["_ufrom"]) || GetInt(args["id"]) == GetInt(args["_ufrom"]))
				Combat.PlayerManager.RemovePlayer(GetInt(args["id"]));
		}

		private void ServerStartTheGame(Hashtable args)
		{
			if(Combat.State != CombatState.Ready)
				return;

			if(Combat.OwnerId == GetInt(args["_ufrom"]))
				Combat.PlayerManager.StartTheGame(GetInt(args["game_mode"]));
		}

		private void ServerSetPlayerReadyState(Hashtable args)
		{
			Combat.PlayerManager.SetPlayerReadyState(GetInt(args["_ufrom"]), (bool)args["ready"]);
		}

		private void ServerARPerformAction(Hashtable args)
		{
			// Actions that arrive outside the Game state are dropped. The rest are rebuilt from
			// model XML and credited to the sender before they are resolved.
			if(Combat.State != CombatState.Game)
				return;

			IAction action = ActiveModel.BaseModel.CreateFromXml((string)args["action"]) as IAction;
			action.SenderId = GetInt(args["_ufrom"]);
			Combat.ActionResolver.PerformAction(action);
		}
	}
}
