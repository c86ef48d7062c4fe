using System.Collections;
using System.Xml;
using ActiveModel;
using NetworkedCombatEngine.Common;

namespace NetworkedCombatEngine
{
	/// <summary>
	/// The running combat: its model, resolver, players and turns, its kind and state, and the replay log.
	/// </summary>
	public static class Combat
	{
		private static ActionResolver actionResolver;
		private static PlayerManager playerManager;
		private static TurnController turnController;
		private static IActiveModel model;
		private static CombatTypes combatType=CombatTypes.Single;
		private static CombatState state=CombatState.Challenge;
		private static CombatSFSConnection connection;
		private static RemoteMapper mapper;
		private static int gameMode;
		private static int ownerId=-1;
		private static bool replayMode;
		private static XmlDocument replayGame;
		private static bool logReplay;
		private static bool logResults;

		public static ActionResolver ActionResolver
		{
			get { return actionResolver; }
			set { actionResolver=value; }
		}

		public static PlayerManager PlayerManager
		{
			get { return playerManager; }
			set { playerManager=value; }
		}

		public static TurnController TurnController
		{
			get { return turnController; }
			set { turnController=value; }
		}

		public static IActiveModel Model
		{
			get { return model; }
			set { model=value; }
		}

		public static CombatTypes CombatType
		{
			get { return combatType; }
			set { combatType=value; }
		}

		public static CombatState State
		{
			get { return state; }
			set { state=value; }
		}

		public static CombatSFSConnection Connection
		{
			get { return connection; }
		}

		public static RemoteMapper Mapper
		{
			get { return mapper; }
		}

		// set by PlayerManager.StartTheGame
		public static int GameMode
		{
			get { return gameMode; }
			set { gameMode=value; }
		}

		// the user who may start a server game
		public static int OwnerId
		{
			get { return ownerId; }
			set { ownerId=value; }
		}

		public static bool ReplayMode
		{
			get { return replayMode; }
			set { replayMode=value; }
		}

		public static XmlDocument ReplayGame
		{
			get { return replayGame; }
			set { replayGame=value; }
		}

		public static bool LogReplay
		{
			get { return logReplay; }
			set { logReplay=value; }
		}

		public static bool LogResults
		{
			get { return logResults; }
			set { logResults=value; }
		}

		public static void Init()
		{
			if(combatType == CombatTypes.Server)
				mapper=new ServerRemoteMapper();
		}

		public static void Reset()
		{
			replayMode=false;
			gameMode=0;
			state=CombatState.Challenge;
		}

		public static void Destroy()
		{
			connection=null;
			mapper=null;
		}

		//-----------------------------------------------------------------------------
		// replay: the start position (players, turn, model) and then every performed action

		public static void LogStart()
		{
			replayGame=new XmlDocument();
			XmlNode game=replayGame.CreateElement("game");
			replayGame.AppendChild(game);
			game.AppendChild(playerManager.Save(replayGame));
			game.AppendChild(turnController.Save(replayGame));
			XmlNode modelNode=replayGame.CreateElement("model");
			modelNode.InnerXml=(model as BaseModel).GetXml(true);
			game.AppendChild(modelNode);
			game.AppendChild(replayGame.CreateElement("actions"));
		}

		public static void LogAction(IAction action, ArrayList results)
		{
			XmlNode actionNode=replayGame.CreateElement("action");
			actionNode.InnerXml=(action as BaseModel).GetXml(true);
			if(logResults)
			{
				foreach(BaseModel result in results)
				{
					XmlNode resultNode=replayGame.CreateElement("result");
					resultNode.InnerXml=result.GetXml(true);
					actionNode.AppendChild(resultNode);
				}
			}
			replayGame.SelectSingleNode("//game/actions").AppendChild(actionNode);
		}

		// restores the start position of ReplayGame; its actions are played once the game has started
		public static void InitReplay()
		{
			MonsterBallModel.MonsterBallInit.LoadGame(replayGame);
		}

		public static void PlayReplay()
		{
			foreach(XmlNode actionNode in replayGame.SelectNodes("//game/actions/action"))
			{
				IAction action=BaseModel.CreateFromXml(actionNode.SelectSingleNode("root").OuterXml) as IAction;
				actionResolver.PerformAction(action);
			}
		}
	}
}
