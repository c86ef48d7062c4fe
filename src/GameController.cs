/*
 * Drives a local match from menu to game over. StartGame either resumes a saved game flagged by an
 * earlier phone call or branches on Mode into a local, replay or tutorial setup. Each of these
 * goes through Init and InitCombat, which build the shared Combat model, action resolver, player
 * manager and turn controller. The player manager's BeforeStart callback then loads a saved game,
 * a level or a default board, creates the AI in AI mode and asks the view to initialize. Saving
 * writes XML partly on the main thread and partly on a worker thread, while a coroutine polls
 * flags and stores the result in two rotating preference slots.
 */
using System;
using System.Xml;
using System.Collections;
using System.Threading;
using MonsterBallAI;
using MonsterBallModel;
using NetworkedCombatEngine;
using SmartFoxClientAPI.Data;
using UnityEngine;
using AchievementsSystem;
using MessageBrockerSystem;

public class GameController : MonoBehaviour
{
	public static readonly int NetworkTurnLimitTime = 15;

    public static MBAI AI;
    public static Player AIPlayer;
	public static Player RealPlayer;
    public static PlayerMode Mode;
	/// <summary>
	/// BeforeStart loads this document in place of a level whenever it is non-null. LoadGame reads
	/// it without a null check, so on a phone-call resume it must hold a game element with mode and
	/// levelInd attributes.
	/// </summary>
	public static XmlDocument SavedGameDoc;

	public ArrayList GameAchievements
	{
		get { return gameAchievements; }
	}

    private string mapName = "";
    private MBModel model;
    private BallsGameView gameView;
	private ArrayList gameAchievements;
	private WWW wwwReq;
	public static bool gameLoaded;

	/// <summary>
	/// These fields are shared by SaveGame, the worker thread and the SaveGameToPrefs coroutine.
	/// The worker fills saveDoc and game from modelToSave, then sets exactly one of saveGameToPrefs
	/// or saveCanceled, which the coroutine polls.
	/// </summary>
	private MBModel modelToSave;
	private bool saveGameToPrefs;
	private bool saveCanceled;
	private XmlDocument saveDoc;
	private XmlNode game;
	private Thread saveThread;
	
	public static bool NextTurnDisabled = false;
	public static int TurnLimitTime = 0;
	
	private void Awake()
	{
        // This keeps Unity's update loop and coroutines running while the window is unfocused.
        Application.runInBackground = true;
		TrackVersion();
	   	ResetGame(); 
	}
	
	private void TrackVersion()
	{
		string platform = "unknown";
		string version = "demo";
		
		switch (Application.platform)
		{
			case RuntimePlatform.WindowsPlayer: platform = "pc"; break;
			case RuntimePlatform.OSXPlayer: platform = "mac"; break;
			case RuntimePlatform.WindowsEditor: platform = "editor"; break;
			case RuntimePlatform.OSXEditor: platform = "editor"; break;
			case RuntimePlatform.OSXWebPlayer: platform = "web"; break;
			case RuntimePlatform.WindowsWebPlayer: platform = "web"; break;
			case RuntimePlatform.OSXDashboardPlayer: platform = "mac"; break;
		}
		
		string url = "http://tracker.example/tracker.php?version=" + version + "&platform=" + platform + "&vendor="+GameVersion.Vendor;
		Debug.Log("Sending request: " + url);
		wwwReq = new WWW(url);
	}

    //================================================================================
    // Unity Calbacks
    //================================================================================

    // initialize some stuffs before start
    private void Start()
    {
		CameraManager.SetMenuMode();
    }

    public void StartGame()
    {
		Combat.LogResults = false;
		Combat.LogReplay = false;
		gameLoaded = false;
		
		// PhoneCall sets this flag to 1 during a running AI or hotseat game, and a value of 1
		// means resume instead of starting fresh. It is cleared before LoadGame so the flag is
		// used only once.
		int phoneCalled = PlayerPrefs.GetInt("phoneCalled", 0);
		if(phoneCalled==1) {
			PlayerPrefs.SetInt("phoneCalled",0);
			LoadGame();
		} else {
			SavedGameDoc = null;
			ClearSavedGame();//this clears out both slots and sets phoneCalled to 0

	        switch (Mode)
	        {
	            case PlayerMode.AI : LocalGame(); break;
	            case PlayerMode.Hotseat : LocalGame(); break;
	            case PlayerMode.Replay: ReplayGame(); break;
	            case PlayerMode.Tutorial : TutorialGame(); break;
				default: break;
	        }
		}
    }

    /// <summary>
    /// Combat and the network are torn down first, then handlers and the view are reset, and
    /// tutorial state is cleared last.
    /// </summary>
    private void EndGame()
    {
        BackToLogin();
        ResetGame();
		TutorialManager.Instance.Cleanup();
    }

    public void SoftReset()
    {
        Disconnect();
        Combat.Destroy();
        ResetGame();
    }

    public void ResetGame()
    {
		// This also stops a pending SaveGameToPrefs poll, so a save that is still in progress is
		// never written to the preference slots. The worker thread itself is not stopped.
		StopAllCoroutines();
		
		UnityEvents events = GameObject.Find("Common").GetComponent("UnityEvents") as UnityEvents;
		events.ClearHandlers();
        Combat.Reset();
        GameObject.Find("Game").SendMessage("ClearView");
        Combat.CombatType = CombatTypes.Single;
        Combat.State = CombatState.Challenge;
        AI = null;
		
		saveDoc = null;
    }

    // starts local game with another player
    private void LocalGame()
    {
        Combat.CombatType = CombatTypes.Single;
        Init();
    }

    // starts tutorial game
    private void TutorialGame()
    {
        Combat.CombatType = CombatTypes.Single;
        Init();
    }

    private void NetworkGame()
    {
    }

    // starts game from XML file
    private void ReplayGame()
    {
        Combat.CombatType = CombatTypes.Single;
        Combat.ReplayMode = true;
        XmlDocument replay = new XmlDocument();
        // The path is relative to the working directory, and XmlDocument.Load throws if the file
        // is missing or malformed.
        replay.Load("replay.xml");
        Combat.ReplayGame = replay;
        Init();
    }

    /// <summary>
    /// Achievements are de-duplicated by Code with a linear scan. gameAchievements is only created
    /// in Init, so calling this earlier throws on the null list.
    /// </summary>
    public void AddAchievement(Achievement achievement)
    {
        foreach (Achievement a in gameAchievements)
        {
            if (a.Code == achievement.Code) return;
        }
        gameAchievements.Add(achievement);
    }

    //================================================================================
    // Initialization
    //================================================================================

    // initializes model and controls
    public void Init()
    {
		// The broker stays off during setup, and BeforeStart turns it back on only for AI games.
		MessageBroker.Instance.Enabled = false;
        gameAchievements = new ArrayList();
        CameraManager.SetGameMode();
		CloudAnimation.DisableClouds();
        gameView = GetComponent("BallsGameView") as BallsGameView;

        if (Combat.CombatType == CombatTypes.Single)
        {
            InitSingleGame();
        }
        else if (Combat.CombatType == CombatTypes.Multiplayer)
        {
            InitRemoteGame();
        }
    }

    // runs after GameController.Init and before PlayerManager.StartTheGame
    private void BeforeStart()
    {
        if (Combat.CombatType == CombatTypes.Single)
        {
            if (Mode == PlayerMode.AI)
            {
				AchievementRepository.Instance.Init(new PlayerPrefsTracker());
				MessageBroker.Instance.Enabled = true;
            }

            if (Mode == PlayerMode.Tutorial)
            {
                TutorialManager.Instance.InitTutorial();
            }
            else
            {
                string p2Name = "Unknown";

                if (Mode == PlayerMode.AI)
                {
                    p2Name = "Computer";
                }
                else if (Mode == PlayerMode.Hotseat)
                {
                    p2Name = "Friend";
                }
                
                // Priority order: a saved game first, then the selected level, then a default
                // board built from a null level.
                if (SavedGameDoc != null)
                {
                    Debug.Log("Loading saved game!");
                    MonsterBallInit.LoadGame(SavedGameDoc);
                }
                else if (LevelManager.Instance.ActiveIndex != -1)
                {
                    XmlDocument level = new XmlDocument();
                    string levelXML = (LevelManager.Instance.Levels[LevelManager.Instance.ActiveIndex] as string);

                    // If the second parse also fails, its exception is not caught and propagates
                    // out of BeforeStart.
                    try
                    {
                        level.LoadXml(levelXML);
                    }
                    catch
                    {
                        //kill that non existent unicode char that still bothers unity, really damned unicode
                        level.LoadXml(levelXML.Substring(3));
                    }
                    MonsterBallInit.Init(new object[] { level, OptionsManager.Instance.OnlineName, p2Name });
                }
                else
                {
                    MonsterBallInit.Init(new object[] { null, OptionsManager.Instance.OnlineName, p2Name });
                }
            }
            
			// The model is re-read from Combat.Model after the init call, so the finish checker
			// and the AI work on whatever model that call left there.
			model = Combat.Model as MBModel;
            MonsterBallFinish.Model = model;

            if (Mode == PlayerMode.AI)
            {
                InitAI();
            }

        }
        else
        {
			AchievementRepository.Instance.Init(new PlayerPrefsTracker());
			MessageBroker.Instance.Enabled = false;
        }

        Debug.Log("Initializing view");
        SendMessage("InitView", this);
    }

    /// <summary>
    /// The green player is treated as the human and the red player as the AI. Base-capturing games
    /// get the capture plan, and every other game type gets the simple plan.
    /// </summary>
    private void InitAI()
    {
        RealPlayer = Combat.PlayerManager.GetPlayerByTag("green");
        AIPlayer = Combat.PlayerManager.GetPlayerByTag("red");

        Debug.Log("Initializing AI " + RealPlayer.Name + " " + AIPlayer.Name);

		BasePlan plan = null;
		if (model.Game == MonsterBallGame.BaseCapturing)
		{
			plan = new MonsterBallBaseCapturePlan();	
		}
		else
		{
			plan = new MonsterBallSimplePlan();
		}
		
        AI = new MBAI(model, AIPlayer, plan);
    }

    // starts offline network-imitation
    private void InitSingleGame()
    {
		// A value of 0 is used for single-device games, while networked games have their own
		// 15-second constant.
		TurnLimitTime = 0;
		
        InitCombat();

		// check wheter game is over after every action
		if (Mode != PlayerMode.Tutorial)
		{
	        // Game-over checks run after every resolved action, and the tutorial replaces the
	        // normal finish rules with its own check.
	        Combat.ActionResolver.CheckGameOver += MonsterBallFinish.Check;
		}
		else
		{
			Combat.ActionResolver.CheckGameOver += TutorialManager.Instance.Check;
		}

        // This call raises BeforeStart, which InitCombat subscribed earlier, so the mode-specific
        // setup and view initialization happen inside this call.
        Combat.PlayerManager.StartTheGame();
    }

    private void InitRemoteGame()
    {
    }

    // canStart network method handler
    private void OnCanStart(SFSObject data)
    {
        Debug.Log("STARTING networked game");
        Combat.PlayerManager.StartTheGame(0);
    }

    // creates new smartfox connection handler
    private CombatSFSConnection InitServerConnection()
    {
        CombatSFSConnection connect = new CombatSFSConnection();
        connect.SmartFox = NetworkManager.Connection;
        return connect;
    }

    private void OnDisable()
    {
    }
    
    public static void PhoneCall()
    {
		// The flag is set only while a game is in progress and only in the two modes that SaveGame
		// writes.
		if(Combat.State==CombatState.Game) {
       		if(Mode==PlayerMode.AI || Mode==PlayerMode.Hotseat) {
				Debug.Log("Setting phoneCalled to 1");
				PlayerPrefs.SetInt("phoneCalled",1);
			}
		}
    }

    private void OnApplicationQuit()
    {
        Disconnect();
        Combat.Destroy();
    }

    public void Disconnect()
    {
        if (Combat.Connection != null && Combat.Connection.SmartFox != null)
        {
            Combat.Connection.UnregisterCallbacks();
            NetworkManager.Instance.Disconnect();
        }
    }

    // handles remote connection error
    private void ConnectionError()
    {
        // Errors are ignored unless the GUI is ready on the game menu and the match has not
        // already ended in a finish or a draw. Otherwise combat is destroyed and the game-over
        // screen opens marked as interrupted.
        if ((GUIController.Instance.State != GUIStates.Ready) || (GUIController.Instance.CurrentScreen != GUIScreens.GameMenu))
        {
            return;
        }

        if (Combat.State == CombatState.Finished || Combat.State == CombatState.Draw)
        {
            return;
        }

        Combat.Destroy();

        GameOverScreen.Interrupted = true;
        GUIController.Instance.GoToScreen(GUIScreens.GameOverMenu);
    }

    private void BackToLogin()
    {
        // The replay is written before Combat.Destroy tears the combat down.
        if (Combat.LogReplay) Combat.ReplayGame.Save("replay.xml");
		
        Disconnect();
        Combat.Destroy();
		CloudAnimation.EnableClouds();
		CameraManager.SetMenuMode();
    }

    //================================================================================
    // Model
    //================================================================================

    private void InitCombat()
    {
        // Order matters here. The model and player manager must exist before the TurnController
        // takes their units and players. BeforeStart must be subscribed before StartTheGame fires
        // it.
        Combat.State = CombatState.Challenge;
        ActiveModel.BaseModel.TypeResolver = new TypeResolver();
        ActiveModel.BaseModel.ExtraTypeResolvers.Add(new NCETypeResolver());
        model = new MBModel();
        Combat.Model = model;
        Combat.ActionResolver = new ActionResolver();
        Combat.ActionResolver.ActionResult += ActionResult;
        Combat.PlayerManager = new PlayerManager(2);
        Combat.TurnController = new TurnController(Combat.PlayerManager.Players, model.Units);

        Combat.PlayerManager.BeforeStart += BeforeStart;
        Combat.Init();
    }

    private void ActionResult(IAction action, ArrayList results)
    {
        gameView.ProcessActionResult(action, results);
    }

    //================================================================================
    // Actions
    //================================================================================

    public void UnitAction(MonsterBallUnit unit, TileModel tile)
    {
        IAction action = null;
        if (tile.IsEmpty())
        {
            action = new MoveAction(unit, tile);
        }
        else if (tile.UnitId != unit.Id)
        {
            if (unit.Mode == MonsterBallUnitMode.Bazooka)
            {
                action = new BazookaAction(unit, model.GetUnit(tile.UnitId));
            }
            else
            {
                action = new AttackAction(unit, model.GetUnit(tile.UnitId));
            }
        }
        else
        {
            gameView.UnitActionRefused();
            return;
        }
        Combat.ActionResolver.PerformAction(action);
    }

    public void NextPlayer()
    {	
        // Ending a turn goes through the same resolver pipeline as unit actions, so game-over
        // checks and view updates still apply.
        Combat.ActionResolver.PerformAction(new NextTurnAction(Combat.TurnController.GetCurrentPlayer()));
    }
	
	public void SaveGame()
	{
		if(Mode==PlayerMode.AI || Mode==PlayerMode.Hotseat) {//don't save replays or networked games
			// This blocks the main thread until the previous worker finishes, so two workers never
			// share saveDoc.
			if(saveThread!=null) saveThread.Join();//the last save's thread still writes saveDoc and game
			saveDoc = new XmlDocument();
			game = saveDoc.CreateElement("game");
			saveDoc.AppendChild(game);
			
			// The players and turn controller are serialized here on the main thread. Only the
			// model goes to the worker, as a virtual clone, so moves made during the save do not
			// change what gets written.
			XmlNode players = Combat.PlayerManager.Save(saveDoc);
			game.AppendChild(players);
			
			XmlNode turnController = Combat.TurnController.Save(saveDoc);
			game.AppendChild(turnController);//save#1		
			
			modelToSave = model.CloneVirtual() as MBModel;
			saveThread = new Thread(SaveGameThread);
			// Both flags are reset before the coroutine and thread start, so the poll never sees a
			// result left over from the previous save.
			saveGameToPrefs = false;
			saveCanceled = false;
			StartCoroutine( SaveGameToPrefs() );
			saveThread.Start();
		}
	}
	
	private void SaveGameThread()
	{
		try {
			string modelXml = modelToSave.GetXml(true);//save#2
			XmlNode modelNode = saveDoc.CreateElement("model");
			modelNode.InnerXml = modelXml;
			game.AppendChild(modelNode);
			
			game = saveDoc.SelectSingleNode("//game");
			
			XmlAttribute mode = saveDoc.CreateAttribute("mode");
			// The enum is stored as its integer value, and LoadGame casts it back with
			// Convert.ToInt32.
			mode.Value = Convert.ToString((int)Mode);
			game.Attributes.Append(mode);//save#3
			
			XmlAttribute levelInd = saveDoc.CreateAttribute("levelInd");
			levelInd.Value = Convert.ToString(LevelManager.Instance.ActiveIndex);
			game.Attributes.Append(levelInd);//save#4

			if (Application.isEditor)
			{
				saveDoc.Save("SavedGameTemp.xml");
			}
			
			saveGameToPrefs = true;
		} catch(Exception e) {
			saveCanceled = true;//need to signal x-thread info
			Debug.Log("Error saving game (maybe user exit): "+e.Message);
		}
	}
	
	private IEnumerator SaveGameToPrefs()
	{
		// The coroutine rechecks every 0.05 seconds until the worker reports success or failure.
		while(saveGameToPrefs==false && saveCanceled==false) {
			yield return new WaitForSeconds(0.05f);
		}
		if(saveCanceled==true) {
			yield break;//exit the subroutine since the saveDoc isn't ready
		}
		//SaveSlot0
		string save0 = PlayerPrefs.GetString("saveSlot0","");
		string save1 = PlayerPrefs.GetString("saveSlot1","");
		// Example: with both slots empty the save goes to slot 0. If only slot 0 is filled it goes
		// to slot 1. If both are full, the old slot 1 moves to slot 0 and the new save takes slot
		// 1, so the two newest saves are kept with the newest in slot 1.
		if(save0=="") {//if saveSlot0 is empty, do it
			PlayerPrefs.SetString("saveSlot0",saveDoc.InnerXml);
		} else if(save1=="") {//else if saveSlot1 is empty, do that
			PlayerPrefs.SetString("saveSlot1",saveDoc.InnerXml);
		} else {//if neither are empty, move slot1 to slot0 and save to slot1
			PlayerPrefs.SetString("saveSlot0",save1);
			PlayerPrefs.SetString("saveSlot1",saveDoc.InnerXml);
		}
		saveGameToPrefs = false;
		yield break;
	}
	
	/// <summary>
	/// SavedGameDoc is left set, so the BeforeStart run triggered by LocalGame loads it instead of
	/// the level at the restored index.
	/// </summary>
	public void LoadGame()
	{
		XmlNode game = SavedGameDoc.SelectSingleNode("//game");
		Mode = (PlayerMode)Convert.ToInt32( game.Attributes["mode"].Value );
		LevelManager.Instance.ActiveIndex = Convert.ToInt32( game.Attributes["levelInd"].Value );
		ClearSavedGame();
		gameLoaded = true;
		LocalGame();
	}
	
	/// <summary>
	/// Only the preference slots and the flag are cleared, and SavedGameDoc in memory is left as it
	/// is.
	/// </summary>
	public void ClearSavedGame()
	{
		PlayerPrefs.SetString("saveSlot0","");
		PlayerPrefs.SetString("saveSlot1","");
		PlayerPrefs.SetInt("phoneCalled",0);
	}
}
