using System;
using System.Collections;
using System.Xml;

namespace NetworkedCombatEngine
{
	/// <summary>
	/// Keeps the players of the combat and starts it.
	/// </summary>
	public class PlayerManager
	{
		private int maxPlayers;
		private ArrayList players=new ArrayList();

		public event BeforeStartDelegate BeforeStart;

		public PlayerManager(int maxPlayers)
		{
			this.maxPlayers=maxPlayers;
		}

		public ArrayList Players
		{
			get { return players; }
		}

		public void AddPlayer(Player player)
		{
			if(players.Count < maxPlayers)
				players.Add(player);
		}

		public void RemovePlayer(int id)
		{
			Player player=GetPlayerById(id);
			if(player != null)
				players.Remove(player);
		}

		public Player GetPlayerById(int id)
		{
			foreach(Player player in players)
				if(player.Id == id)
					return player;

			return null;
		}

		public Player GetPlayerByTag(string tag)
		{
			foreach(Player player in players)
				if(player.Tag == tag)
					return player;

			return null;
		}

		public void SetPlayerWon(int id)
		{
			GetPlayerById(id).Won=true;
		}

		public void SetPlayerLost(int id)
		{
			GetPlayerById(id).Lost=true;
		}

		// a server game is ready to start when all its players are ready
		public void SetPlayerReadyState(int userId, bool ready)
		{
			Player player=GetPlayerById(userId);
			if(player == null)
				return;

			player.Ready=ready;
			bool allReady=players.Count == maxPlayers;
			foreach(Player pl in players)
				allReady=allReady && pl.Ready;

			Combat.State=allReady ? CombatState.Ready : CombatState.Challenge;
		}

		public void StartTheGame()
		{
			StartTheGame(0);
		}

		public void StartTheGame(int gameMode)
		{
			Combat.GameMode=gameMode;

			if(BeforeStart != null)
				BeforeStart();

			Combat.State=CombatState.Game;
			Combat.TurnController.Start();

			if(Combat.ReplayMode)
				Combat.PlayReplay();
			else if(Combat.LogReplay)
				Combat.LogStart();
		}

		public XmlNode Save(XmlDocument xmldoc)
		{
			XmlElement node=xmldoc.CreateElement("players");
			foreach(Player player in players)
			{
				XmlElement pn=xmldoc.CreateElement("player");
				pn.SetAttribute("id", player.Id.ToString());
				pn.SetAttribute("name", player.Name);
				pn.SetAttribute("tag", player.Tag);
				pn.SetAttribute("ap", player.AP.ToString());
				pn.SetAttribute("max_ap", player.MaxAP.ToString());
				pn.SetAttribute("extra_turns", player.ExtraTurns.ToString());
				pn.SetAttribute("won", player.Won.ToString());
				pn.SetAttribute("lost", player.Lost.ToString());
				node.AppendChild(pn);
			}
			return node;
		}

		// the players come back in their saved order (the turn indexes it)
		public void Load(XmlDocument xmldoc)
		{
			players.Clear();
			foreach(XmlElement pn in xmldoc.SelectNodes("//players/player"))
			{
				Player player=new Player(Convert.ToInt32(pn.GetAttribute("id")), pn.GetAttribute("name"),
					pn.GetAttribute("tag"), Convert.ToInt32(pn.GetAttribute("max_ap")));
				player.AP=Convert.ToInt32(pn.GetAttribute("ap"));
				player.ExtraTurns=Convert.ToInt32(pn.GetAttribute("extra_turns"));
				player.Won=Convert.ToBoolean(pn.GetAttribute("won"));
				player.Lost=Convert.ToBoolean(pn.GetAttribute("lost"));
				players.Add(player);
			}
		}
	}
}
