/*
 * Tracks whose turn it is in a turn-based combat and advances turns as AP is spent. Turns run
 * either per player, sharing that player's AP, or per unit in order. AP losses and voluntary
 * handovers are queued and applied only when ProcessQueues runs, which may end a turn. In Server
 * mode each change is pushed to remote peers; in Multiplayer mode the turn-advancing methods
 * return early, and values arrive only through the Client methods.
 */
using System;
using System.Collections;
using System.Xml;

namespace NetworkedCombatEngine
{
	public class TurnController
	{
		/// <summary>
		/// A deferred step stored in tcActionsQueue; Execute runs it against the global
		/// Combat.TurnController.
		/// </summary>
		abstract class TCQueueData
		{
			public abstract void Execute();
		}

		class UnitRemoveAPData : TCQueueData
		{
			private BaseUnit unit;
			private int ap;
			private bool removePlayerAP;

			public UnitRemoveAPData(BaseUnit unit, int ap, bool removePlayerAP)
			{
				this.unit=unit;
				this.ap=ap;
				this.removePlayerAP=removePlayerAP;
			}

			public override void Execute()
			{
				Combat.TurnController.UnitRemoveAP(this.unit, this.ap, this.removePlayerAP);
			}
		}

		class PlayerGivesTurnData : TCQueueData
		{
			public PlayerGivesTurnData()
			{
			}
			
			public override void Execute()
			{
				Combat.TurnController.FinishPlayerTurn(true);
			}
		}

		/// <summary>
		/// Index into players of the current player; -1 means no turn has started, and
		/// GetCurrentPlayer then returns null.
		/// </summary>
		private int turn=-1;
		/// <summary>
		/// Index, within the current player's list from GetUnitsByPlayer, of the unit whose turn it
		/// is; advancing skips dead units.
		/// </summary>
		private int unitTurn;
		private int turnsCount;
		private ArrayList players;
		private ArrayList units;
		/// <summary>
		/// When true, units act while their player has AP; when false, units take turns one at a
		/// time and each turn ends when that unit runs out of AP.
		/// </summary>
		private bool usePlayerAP=true;
		private OnFinishTurnDelegate onFinishTurn;
		private OnPlayerTurnDelegate onPlayerTurn;
		private bool oneUnitPerTurn;
		/// <summary>
		/// Set by Load so that the next Start keeps the loaded turn and turnsCount instead of
		/// zeroing them.
		/// </summary>
		private bool reloaded;

		private Queue tcActionsQueue=new Queue();

		public TurnController(ArrayList players, ArrayList units)
		{
			this.players=players;
			this.units=units;
		}

		public bool UsePlayerAP
		{
			get { return usePlayerAP; }
			set { usePlayerAP=value; }
		}

		public OnFinishTurnDelegate OnFinishTurn
		{
			get { return onFinishTurn; }
			set { onFinishTurn=value; }
		}

		public bool OneUnitPerTurn
		{
			get { return oneUnitPerTurn; }
			set { oneUnitPerTurn=value; }
		}

		public int Turn
		{
			get { return turn; }
			set { turn=value; }
		}

		public int TurnsCount
		{
			get { return turnsCount; }
			set { turnsCount=value; }
		}

		public ArrayList Players
		{
			get { return players; }
			set { players=value; }
		}

		public ArrayList Units
		{
			get { return units; }
			set { units=value; }
		}

		public OnPlayerTurnDelegate OnPlayerTurn
		{
			get { return onPlayerTurn; }
			set { onPlayerTurn=value; }
		}

		public void Start()
		{
			if(Combat.CombatType == CombatTypes.Multiplayer)
				return;

			if(!reloaded)
			{
				turn=0;
				turnsCount=0;
			}
			else
				reloaded=false;

			Player current=GetCurrentPlayer();
			ResetPlayerAP(current, false);
			if(Combat.CombatType != CombatTypes.Multiplayer &&
				this.onPlayerTurn != null)
				this.onPlayerTurn(current);

			if(Combat.CombatType == CombatTypes.Server)
				UpdateClientTurnValues(turn, unitTurn, false);
		}

		/// <summary>
		/// Restores the player's AP and the AP of each living unit, pushing every new value to
		/// peers in Server mode; dead units keep their AP.
		/// </summary>
		private void ResetPlayerAP(Player pl, bool nextTurn)
		{
			pl.ResetAP();
			if(Combat.CombatType == CombatTypes.Server)
				UpdateClientPlayerAP(pl.Id, pl.AP);

			ArrayList units=GetUnitsByPlayer(pl);
			for(int i=0;i<units.Count;i++)
			{
				BaseUnit unit=units[i] as BaseUnit;
				if(unit.IsDead())
					continue;

				unit.ResetAP(nextTurn);
				if(Combat.CombatType == CombatTypes.Server)
					UpdateClientUnitAP(unit.Id, unit.AP);
			}
		}

		public Player GetCurrentPlayer()
		{
			if(turn >= 0)
				return players[turn] as Player;
			else
				return null;
		}

		public bool PlayerCanGo(Player player)
		{
			return GetCurrentPlayer() == player;
		}

		public ArrayList GetUnitsByPlayer(Player player)
		{
			ArrayList units=new ArrayList();
			for(int i=0;i<this.units.Count;i++)
				if((this.units[i] as BaseUnit).Owner == player)
					units.Add(this.units[i]);

			return units;
		}

		public int GetAlifeUnitsCount(Player pl)
		{
			int count=0;
			for(int i=0;i<this.units.Count;i++)
			{
				BaseUnit unit=this.units[i] as BaseUnit;
				if(unit.Owner == pl && !unit.IsDead())
					count++;
			}

			return count;
		}

		/// <summary>
		/// Returns null before any unit is chosen (unitTurn -1). The index covers all of the
		/// player's units, dead ones included.
		/// </summary>
		public BaseUnit GetCurrentUnit(Player pl)
		{
			if(this.unitTurn >= 0)
				return GetUnitsByPlayer(pl)[unitTurn] as BaseUnit;
			else
				return null;
		}

		/// <summary>
		/// With player AP, any living unit of the current player may act while both the unit and
		/// the player have AP; otherwise only the current unit may act.
		/// </summary>
		public bool UnitCanGo(BaseUnit unit)
		{
			Player pl=unit.Owner;
			if(this.usePlayerAP)
				return !unit.IsDead() && pl == GetCurrentPlayer() && pl.AP > 0 && unit.AP > 0;
			return !unit.IsDead() && pl == GetCurrentPlayer() && GetCurrentUnit(pl) == unit && unit.AP > 0;
		}

		public void UnitRemoveAPQueued(BaseUnit unit, int ap, bool removePlayerAP)
		{
			if(Combat.CombatType == CombatTypes.Multiplayer)
				return;

			UnitRemoveAPData data=new UnitRemoveAPData(unit, ap, removePlayerAP);
			this.tcActionsQueue.Enqueue(data);
		}

		public void PlayerGivesTurnQueued()
		{
			if(Combat.CombatType == CombatTypes.Multiplayer)
				return;
			
			PlayerGivesTurnData data=new PlayerGivesTurnData();
			this.tcActionsQueue.Enqueue(data);
		}

		/// <summary>
		/// Runs the queue in order. Because the loop rechecks Count, steps enqueued during Execute
		/// also run in the same call.
		/// </summary>
		public void ProcessQueues()
		{
			if(Combat.CombatType == CombatTypes.Multiplayer)
				return;

			while(this.tcActionsQueue.Count > 0)
			{
				TCQueueData data=this.tcActionsQueue.Dequeue() as TCQueueData;
				data.Execute();
			}
		}

		/// <summary>
		/// Losses of zero or less are ignored. With player AP, 4 minus 3 leaves 1 and the turn goes
		/// on; under OneUnitPerTurn the player drops to 0 and the turn ends anyway. Without player
		/// AP, the unit's turn ends once its own AP reaches 0.
		/// </summary>
		public void UnitRemoveAP(BaseUnit unit, int ap, bool removePlayerAP)
		{
			if(ap <= 0)
				return;

			if(Combat.CombatType == CombatTypes.Multiplayer)
				return;

			Player owner=unit.Owner;
			if(this.usePlayerAP)
			{
				if(removePlayerAP)
					owner.AP-=ap;

				if(this.oneUnitPerTurn)
					owner.AP=0;

				if(owner.AP <= 0) //also do it when oneUnitPerTurn
					FinishPlayerTurn(false);
			}
			else if(unit.AP <= 0)
				FinishUnitTurn();

			if(Combat.CombatType == CombatTypes.Server)
			{
				UpdateClientUnitAP(unit.Id, unit.AP);
				UpdateClientPlayerAP(owner.Id, owner.AP);
			}
		}

		private void UpdateClientUnitAP(int unitId, int ap)
		{
			Hashtable args=new Hashtable();
			args["unit_id"]=unitId;
			args["ap"]=ap;
			Combat.Mapper.InvokeRemote("ClientTCUnitSetAP", args);
		}

		/// <summary>
		/// Receiving side of ClientTCUnitSetAP; it writes the raw AP and bypasses the decrease-only
		/// setter.
		/// </summary>
		public void ClientUnitSetAP(int unitId, int ap)
		{
			if(Combat.CombatType != CombatTypes.Multiplayer)
				return;
			GetUnit(unitId).SetAP(ap);
		}

		private BaseUnit GetUnit(int id)
		{
			foreach(BaseUnit unit in this.units)
			{
				if(unit.Id == id)
					return unit;
			}
			return null;
		}

		private Player GetPlayer(int id)
		{
			foreach(Player player in this.players)
				if(player.Id == id)
					return player;

			return null;
		}

		private void UpdateClientPlayerAP(int playerId, int ap)
		{
			Hashtable args=new Hashtable();
			args["player_id"]=playerId;
			args["ap"]=ap;
			Combat.Mapper.InvokeRemote("ClientTCPlayerSetAP", args);
		}

		public void ClientPlayerSetAP(int playerId, int ap)
		{
			if(Combat.CombatType != CombatTypes.Multiplayer)
				return;
			GetPlayer(playerId).AP=ap;
		}

		private void UpdateClientTurnValues(int turn, int unitTurn, bool forced)
		{
			Hashtable args=new Hashtable();
			args["turn"]=turn;
			args["unit_turn"]=unitTurn;
			args["forced"]=forced;
			Combat.Mapper.InvokeRemote("ClientTCSetTurnValues", args);
		}

		public void ClientSetTurnValues(int turn, int unitTurn, bool forced)
		{
			if(Combat.CombatType != CombatTypes.Multiplayer)
				return;
			this.turn=turn;
			this.unitTurn=unitTurn;
			if(onPlayerTurn != null)
				onPlayerTurn(GetCurrentPlayer());
		}

		/// <summary>
		/// The turn advances first and the new player's AP is refilled. unitTurn is reset to -1 so
		/// SwitchToNextUnit lands on the first living unit. OnFinishTurn and the NextTurnEvent fire
		/// before peers are updated and before OnPlayerTurn runs.
		/// </summary>
		public void FinishPlayerTurn(bool forced)
		{
			if(Combat.CombatType == CombatTypes.Multiplayer)
				return;

			Player oldPlayer=GetCurrentPlayer();
			SwitchToNextTurn();
			Player newPlayer=GetCurrentPlayer();

			ResetPlayerAP(newPlayer, true);
			unitTurn=-1;
			SwitchToNextUnit();

			CallFinishTurnEvent(oldPlayer, newPlayer, forced);

			if(Combat.CombatType == CombatTypes.Server)
				UpdateClientTurnValues(turn, unitTurn, forced);

			if(Combat.CombatType != CombatTypes.Multiplayer && this.onPlayerTurn != null)
				this.onPlayerTurn(newPlayer);
		}

		/// <summary>
		/// A player with ExtraTurns keeps the turn and spends one. Otherwise the index wraps: with
		/// 3 players, turn 2 becomes 0. turnsCount grows in both cases.
		/// </summary>
		private void SwitchToNextTurn()
		{
			Player pl=GetCurrentPlayer();
			if(pl.ExtraTurns > 0)
				pl.ExtraTurns-=1;
			else
			{
				if(this.turn < this.players.Count - 1)
					this.turn++;
				else
					this.turn=0;
			}

			this.turnsCount++;
		}

		private void FinishUnitTurn()
		{
			if(!SwitchToNextUnit())
				FinishPlayerTurn(false);
			else if(Combat.CombatType == CombatTypes.Server)
				UpdateClientTurnValues(turn, unitTurn, false);
		}

		/// <summary>
		/// Advances unitTurn past dead units and returns false once it runs off the end, leaving
		/// unitTurn equal to the unit count.
		/// </summary>
		private bool SwitchToNextUnit()
		{
			ArrayList units=GetUnitsByPlayer(GetCurrentPlayer());
			unitTurn++;
			while(unitTurn < units.Count)
			{
				BaseUnit unit=units[unitTurn] as BaseUnit;
				if(!unit.IsDead())
					return true;

				unitTurn++;
			}

			return false;
		}

		/// <summary>
		/// OnFinishTurn receives the ActionResolver's result list before the NextTurnEvent is
		/// appended, so any events it adds come first.
		/// </summary>
		private void CallFinishTurnEvent(Player oldPlayer, Player newPlayer, bool forced)
		{
			ArrayList resultEvents=Combat.ActionResolver.ResultEvents;
			if(OnFinishTurn != null)
				OnFinishTurn(oldPlayer, newPlayer, forced, resultEvents);

			NextTurnEvent evt=new NextTurnEvent(oldPlayer, newPlayer, forced);
			resultEvents.Add(evt);
		}

		//general: finish game if only one team remains.
		public void CheckGameOverByPlayersDeadState()
		{
			// A team counts as alive while any of its units has life above 0. No living team gives
			// Draw; exactly one gives Finished, with that player as winner; two or more leave the
			// state alone. In every case, players with no living units are marked lost.
			ArrayList aliveTeams=new ArrayList();
			ArrayList lostTeams=new ArrayList();
			for(int i=0;i<players.Count;i++)
			{
				Player pl=players[i] as Player;
				if(GetAlifeUnitsCount(pl) > 0)
					aliveTeams.Add(pl);
				else
					lostTeams.Add(pl);
			}

			if(aliveTeams.Count == 0)
				Combat.State=CombatState.Draw;
			else if(aliveTeams.Count == 1)
			{
				Combat.State=CombatState.Finished;
				Player pl=aliveTeams[0] as Player;
				Combat.PlayerManager.SetPlayerWon(pl.Id);
			}

			for(int i=0;i<lostTeams.Count;i++)
			{
				Player pl=lostTeams[i] as Player;
				Combat.PlayerManager.SetPlayerLost(pl.Id);
			}
		}

		/// <summary>
		/// Only turn and turns_count are written; unitTurn and AP values are not part of the node.
		/// </summary>
		public System.Xml.XmlNode Save(XmlDocument xmldoc)
		{
			XmlNode node=xmldoc.CreateElement("tc");

			XmlAttribute atrTurn=xmldoc.CreateAttribute("turn");
			atrTurn.Value=turn.ToString();
			node.Attributes.Append(atrTurn);

			XmlAttribute atrTurnsCount=xmldoc.CreateAttribute("turns_count");
			atrTurnsCount.Value=turnsCount.ToString();
			node.Attributes.Append(atrTurnsCount);

			return node;
		}

		public void Load(XmlDocument xmldoc)
		{
			// Reads the tc node under the game element. Start must follow so the loaded counters
			// are kept rather than reset.
			XmlNode node=xmldoc.SelectSingleNode("//game/tc");
			turn=Convert.ToInt32(node.Attributes["turn"].Value);
			turnsCount=Convert.ToInt32(node.Attributes["turns_count"].Value);
			this.reloaded=true;
		}
	}
}
