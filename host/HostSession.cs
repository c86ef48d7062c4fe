using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using UnityEngine;
using MonsterBallModel;
using NetworkedCombatEngine;

// The start's command loop: builds the scene, runs the engine's frames, turns typed lines into the player's
// input (the menu choice, clicks through Input and the raycasts, the next-turn button, camera drags, waiting)
// and prints what the screen shows (Debug.Log lines, screen texts, the current screen and the board).
public class HostSession
{
	// game seconds the start waits at most for the game to come back to the player
	public static float SettleTime = 300f;

	private static readonly string[] TileNames = { "..", "Ba", "  ", "Sp", "Cl", "Bz", "Ca", "Fo", "Ex", "Et", "Si", "Se" };
	private static readonly string Help =
		"Commands:\n" +
		"  play ai [random|<level>] [easy|medium|hard]   a game against the computer\n" +
		"  play hotseat [random|<level>]                 two players at one screen\n" +
		"  play tutorial | play replay                   the tutorial; the game logged in replay.xml\n" +
		"  levels                                        the levels by index\n" +
		"  click <tile id> | click <i>,<j>               click a tile, or the ball on it\n" +
		"  next                                          the next-turn button\n" +
		"  press next|replay|back                        the game-over screen's play next, replay and back\n" +
		"  press end | press exit|back                   the game's end-game button; the exit screen's exit and back\n" +
		"  cam pan|zoom|rotate                           move the camera (drag, wheel, right drag)\n" +
		"  wait <seconds>                                let the game run\n" +
		"  board                                         print the board\n" +
		"  phone                                         a phone call interrupts the game\n" +
		"  quit";

	private TextReader input;
	private TextWriter output;
	private bool echo;
	private GUIScreens shownScreen = GUIScreens.None;
	private string shownBoard = "";

	public HostSession(TextReader input, TextWriter output, bool echo)
	{
		this.input = input;
		this.output = output;
		this.echo = echo;
	}

	public void Run()
	{
		Start();
		string line;
		while ((line = input.ReadLine()) != null)
		{
			if (echo)
			{
				output.WriteLine("> " + line);
			}
			if (!Execute(line))
			{
				return;
			}
		}
		Execute("quit");
	}

	// loads the scene and runs it until the first screen shows (the licence check picks it)
	public void Start()
	{
		EngineHost.Reset();
		EngineHost.LogWriter = output;
		GUIController.DestroyInstance();
		HostScene.Build();
		RunUntil(ScreenReady, 10f);
		ShowScreen();
		ResumeSavedGame();
		ShowBoard();
		output.WriteLine("Type help for the commands.");
	}

	// one typed line; false once the player quits
	public bool Execute(string line)
	{
		string[] words = line.Trim().ToLowerInvariant().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return true;
		}
		try
		{
			switch (words[0])
			{
				case "play": Play(words); break;
				case "levels": Levels(); break;
				case "click": Click(words); break;
				case "next": NextTurn(); break;
				case "press": Press(words); break;
				case "cam": MoveCamera(words); break;
				case "wait": RunFor(words.Length > 1 ? Convert.ToSingle(words[1]) : 1f); break;
				case "board": shownBoard = ""; break;
				case "phone": Phone(); break;
				case "help": output.WriteLine(Help); break;
				case "quit":
				case "exit":
					Application.Quit();
					output.WriteLine("Bye.");
					return false;
				default: output.WriteLine("Unknown command: " + words[0] + " (type help)"); break;
			}
		}
		catch (Exception e) when (e is FormatException || e is OverflowException)
		{
			output.WriteLine("Bad number in: " + line);
		}
		ShowScreen();
		ShowBoard();
		return true;
	}

	//================================================================================
	// Menu choices
	//================================================================================

	// as the map screen and the difficulty buttons do: set the mode, level and difficulty, then go to the
	// game screen, whose AfterLoad sends "StartGame" to "Game"
	private void Play(string[] words)
	{
		string mode = words.Length > 1 ? words[1] : "ai";
		int level = -1;
		AIDifficulty difficulty = MonsterBallInit.Difficulty;
		for (int i = 2; i < words.Length; i++)
		{
			switch (words[i])
			{
				case "random": level = -1; break;
				case "easy": difficulty = AIDifficulty.Easy; break;
				case "medium": difficulty = AIDifficulty.Medium; break;
				case "hard": difficulty = AIDifficulty.Hard; break;
				default: level = Convert.ToInt32(words[i]); break;
			}
		}
		if (level < -1 || level >= LevelManager.Instance.Levels.Count)
		{
			output.WriteLine("No level " + level + " (type levels)");
			return;
		}
		switch (mode)
		{
			case "ai": GameController.Mode = PlayerMode.AI; break;
			case "hotseat": GameController.Mode = PlayerMode.Hotseat; break;
			case "tutorial": GameController.Mode = PlayerMode.Tutorial; break;
			case "replay":
				if (!File.Exists("replay.xml"))
				{
					output.WriteLine("No replay.xml in " + Directory.GetCurrentDirectory());
					return;
				}
				GameController.Mode = PlayerMode.Replay;
				break;
			default: output.WriteLine("Unknown game: " + mode + " (type help)"); return;
		}
		LevelManager.Instance.ActiveIndex = level;
		MonsterBallInit.Difficulty = difficulty;
		GoToGame();
	}

	private void GoToGame()
	{
		GUIScreens current = GUIController.Instance.CurrentScreen;
		if (current == GUIScreens.GameMenu || current == GUIScreens.GameOverMenu)
		{
			// as the game-over screen's replay button does
			GameObject.Find("Game").SendMessage("EndGame");
		}
		RunUntil(ScreenReady, 10f);
		GUIController.Instance.GoToScreen(GUIScreens.GameMenu);
		RunUntil(GameStarted, 10f);
		Settle();
	}

	// what GUIInstantiator does after the licence check when a phone call interrupted the last game
	private void ResumeSavedGame()
	{
		if (PlayerPrefs.GetInt("phoneCalled", 0) != 1)
		{
			return;
		}
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		try
		{
			doc.LoadXml(PlayerPrefs.GetString("saveSlot1", "nothing"));
		}
		catch (XmlException)
		{
			try
			{
				doc.LoadXml(PlayerPrefs.GetString("saveSlot0", "nothing"));
			}
			catch (XmlException)
			{
				Debug.Log("Save data is missing or corrupted");
				PlayerPrefs.SetInt("phoneCalled", 0);
				return;
			}
		}
		GameController.SavedGameDoc = doc;
		output.WriteLine("Resuming the interrupted game.");
		GoToGame();
	}

	private void Phone()
	{
		GameController.PhoneCall();
		output.WriteLine("phoneCalled = " + PlayerPrefs.GetInt("phoneCalled", 0));
	}

	private void Levels()
	{
		for (int i = 0; i < LevelManager.Instance.Levels.Count; i++)
		{
			output.WriteLine(i + ": " + LevelManager.Instance.GetDescription(i).Name);
		}
	}

	//================================================================================
	// Clicks: the mouse is put on the screen point where the camera sees the target, then pressed
	//================================================================================

	private void Click(string[] words)
	{
		Grid grid = GameObject.Find("grid").GetComponent(typeof(Grid)) as Grid;
		MBModel model = Combat.Model as MBModel;
		if (words.Length < 2 || model == null || grid.Model == null)
		{
			output.WriteLine("No board to click on.");
			return;
		}
		TileModel tileModel;
		string[] ij = words[1].Split(',');
		if (ij.Length == 2)
		{
			tileModel = model.Grid.GetTile(Convert.ToInt32(ij[0]), Convert.ToInt32(ij[1]));
		}
		else
		{
			tileModel = model.Grid.GetTile(Convert.ToInt32(words[1]));
		}
		GridTile tile = tileModel == null ? null : grid.GetTile(tileModel.Id);
		if (tile == null)
		{
			output.WriteLine("No tile " + words[1]);
			return;
		}
		Settle();
		Vector3 target;
		if (!Aim(grid, tile, out target) || !ClickAt(Camera.main, target))
		{
			output.WriteLine("Tile " + tileModel.Id + " cannot be clicked from here (off the screen or behind a ball).");
			return;
		}
		RunFor(0.1f);
		RunUntil(() => Shown(false), SettleTime);
		ShowBoard();
		Settle();
	}

	private void NextTurn()
	{
		GameObject button = GameObject.Find("NextTurnButton");
		if (button == null || GUIController.Instance.CurrentScreen != GUIScreens.GameMenu)
		{
			output.WriteLine("No next-turn button on this screen.");
			return;
		}
		Settle();
		if (!ClickAt(GUIController.Instance.GUICamera, button.transform.position))
		{
			output.WriteLine("The next-turn button is off the screen.");
			return;
		}
		RunFor(0.1f);
		RunUntil(() => Shown(false), SettleTime);
		ShowBoard();
		Settle();
	}

	// a button of the game, exit or game-over screen, pressed as a click does: the button's own message, as
	// GUIButton (ButtonClicked) and GoToScreen (OnMouseDownEvent) send it while the GUI is Ready
	private void Press(string[] words)
	{
		GameOverScreen over = UnityEngine.Object.FindObjectOfType(typeof(GameOverScreen)) as GameOverScreen;
		string name = words.Length > 1 ? words[1] : "";
		GameObject button = null;
		GUIScreens screen = ScreenReady() ? GUIController.Instance.CurrentScreen : GUIScreens.None;
		if (over != null && screen == GUIScreens.GameOverMenu)
		{
			button = name == "next" ? over.playNextButton : (name == "replay" ? over.replayButton : (name == "back" ? over.backButton : null));
		}
		else if (screen == GUIScreens.GameMenu && name == "end")
		{
			button = (UnityEngine.Object.FindObjectOfType(typeof(GameMenu)) as GameMenu).endGameButton.gameObject;
		}
		else if (screen == GUIScreens.ExitMenu)
		{
			ExitMenu exit = UnityEngine.Object.FindObjectOfType(typeof(ExitMenu)) as ExitMenu;
			button = name == "exit" ? exit.exitButton.gameObject : (name == "back" ? exit.transform.Find("backButton").gameObject : null);
		}
		if (button == null || !button.active)
		{
			output.WriteLine("No " + (name == "next" ? "play next" : name) + " button on this screen.");
			return;
		}
		button.SendMessage(button.GetComponent(typeof(GoToScreen)) != null ? "OnMouseDownEvent" : "ButtonClicked");
		RunUntil(GameStarted, 10f);
		Settle();
	}

	// a point the camera sees on this tile, as the view picks it (BallsGameView.PickTile): the tile's ball, its
	// centre, or a point near its rim when a big ball on a next tile stands in the way
	private static bool Aim(Grid grid, GridTile tile, out Vector3 target)
	{
		Vector3 centre = tile.GetWorldCenter();
		GameObject ball = tile.GetPosedObject();
		ArrayList points = new ArrayList();
		points.Add(ball != null ? ball.transform.position : centre);
		for (int k = 0; k < 24; k++)
		{
			float a = k * 30f * Mathf.Deg2Rad;
			float r = (k < 12 ? 0.5f : 0.8f) * grid.scale;
			points.Add(centre + new Vector3(Mathf.Cos(a) * r, 0f, Mathf.Sin(a) * r));
		}
		Camera cam = Camera.main;
		foreach (Vector3 p in points)
		{
			target = p;
			Vector3 screen = ToScreen(cam, p);
			if (screen.z <= 0f)
			{
				continue;
			}
			Ray ray = cam.ScreenPointToRay(screen);
			RaycastHit hit;
			GridTile seen = null;
			if (Physics.Raycast(ray, out hit, Mathf.Infinity))
			{
				seen = grid.GetObjectTile(hit.collider.gameObject);
				if (seen == null)
				{
					seen = grid.GetTileAtPoint(hit.point);
				}
			}
			else if (ray.direction.y != 0f)
			{
				seen = grid.GetTileAtPoint(ray.GetPoint((grid.transform.position.y - ray.origin.y) / ray.direction.y));
			}
			if (seen == tile)
			{
				return true;
			}
		}
		target = centre;
		return false;
	}

	private bool ClickAt(Camera cam, Vector3 world)
	{
		Vector3 screen = ToScreen(cam, world);
		if (screen.z <= 0f || screen.x < 0f || screen.y < 0f || screen.x > UnityEngine.Screen.width || screen.y > UnityEngine.Screen.height)
		{
			return false;
		}
		EngineHost.SetMousePosition(screen.x, screen.y);
		EngineHost.PressMouseButton(0);
		Frame();
		EngineHost.ReleaseMouseButton(0);
		Frame();
		// rest the mouse in a corner, off the board
		EngineHost.SetMousePosition(0f, 0f);
		return true;
	}

	// the screen point (pixels, bottom-left origin; z = depth) where a perspective camera sees a world point
	private static Vector3 ToScreen(Camera cam, Vector3 world)
	{
		Vector3 local = cam.transform.InverseTransformDirection(world - cam.transform.position);
		if (local.z <= 0f)
		{
			return new Vector3(0f, 0f, -1f);
		}
		float tan = (float)Math.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
		float nx = local.x / (local.z * tan * cam.aspect);
		float ny = local.y / (local.z * tan);
		return new Vector3((nx + 1f) * 0.5f * UnityEngine.Screen.width, (ny + 1f) * 0.5f * UnityEngine.Screen.height, local.z);
	}

	// the camera control's inputs: a left drag pans, the mouse wheel zooms, a right drag rotates
	private void MoveCamera(string[] words)
	{
		string move = words.Length > 1 ? words[1] : "";
		if (move == "zoom")
		{
			EngineHost.SetAxis("Mouse ScrollWheel", 0.1f);
			Frame();
			EngineHost.SetAxis("Mouse ScrollWheel", 0f);
			Frame();
			return;
		}
		int button = move == "pan" ? 0 : (move == "rotate" ? 1 : -1);
		if (button == -1)
		{
			output.WriteLine("cam pan, cam zoom or cam rotate");
			return;
		}
		EngineHost.SetMousePosition(60f, 60f);
		Frame();
		EngineHost.PressMouseButton(button);
		Frame();
		for (int i = 1; i <= 5; i++)
		{
			EngineHost.SetMousePosition(60f + i * 10f, 60f + i * 4f);
			Frame();
		}
		EngineHost.ReleaseMouseButton(button);
		Frame();
		EngineHost.SetMousePosition(0f, 0f);
		Frame();
	}

	//================================================================================
	// Running frames
	//================================================================================

	private static bool ScreenReady()
	{
		return GUIController.Instance.State == GUIStates.Ready && GUIController.Instance.CurrentScreen != GUIScreens.None;
	}

	private static bool GameStarted()
	{
		BallsGameView view = UnityEngine.Object.FindObjectOfType(typeof(BallsGameView)) as BallsGameView;
		return (view != null && view.Started) || (ScreenReady() && GUIController.Instance.CurrentScreen != GUIScreens.GameMenu);
	}

	// the game waits for the player: the view shows no more results and it is not the computer's turn,
	// or the game is over and its screen is up
	private static bool Settled()
	{
		return Shown(true);
	}

	// the view has shown every result so far (and, forPlayer, the computer has played too)
	private static bool Shown(bool forPlayer)
	{
		if (!ScreenReady())
		{
			return false;
		}
		if (GUIController.Instance.CurrentScreen != GUIScreens.GameMenu)
		{
			return true;
		}
		BallsGameView view = UnityEngine.Object.FindObjectOfType(typeof(BallsGameView)) as BallsGameView;
		if (view == null || !view.Started)
		{
			return true;
		}
		if (Combat.State == CombatState.Finished || Combat.State == CombatState.Draw)
		{
			return false;
		}
		if (!ViewIdle(view))
		{
			return false;
		}
		return !forPlayer || GameController.Mode != PlayerMode.AI || Combat.TurnController.GetCurrentPlayer() != GameController.AIPlayer;
	}

	// BallsGameView's own test of whether it waits for input (it is not public: read it as the engine would)
	private static bool ViewIdle(BallsGameView view)
	{
		PropertyInfo idle = typeof(BallsGameView).GetProperty("Idle", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		return idle == null || (bool)idle.GetValue(view, null);
	}

	private void Settle()
	{
		RunUntil(Settled, SettleTime);
		// a few more frames: the turn display, "your turn" text and the save come one frame after
		RunFor(0.2f);
	}

	private void RunUntil(Func<bool> done, float maxSeconds)
	{
		float end = Time.time + maxSeconds;
		DateTime realEnd = DateTime.Now.AddSeconds(maxSeconds);
		while (!done() && (Time.time < end || (ComputerThinking() && DateTime.Now < realEnd)) && !EngineHost.QuitRequested)
		{
			Frame();
			if (ComputerThinking())
			{
				// the computer's thread gets the processor; the game's clock goes on meanwhile, as Unity's does
				Thread.Sleep(1);
			}
		}
	}

	private static bool ComputerThinking()
	{
		return GameController.AI != null && GameController.AI.DecisionMakerCalled && !GameController.AI.DecisionReady && GameController.AI.DecisionException == null;
	}

	private void RunFor(float seconds)
	{
		float end = Time.time + seconds;
		do
		{
			Frame();
		}
		while (Time.time < end - 1E-05f);
	}

	// one frame of the engine; a new screen is told at once
	private void Frame()
	{
		EngineHost.Step();
		ShowScreen();
	}

	//================================================================================
	// What the screen shows
	//================================================================================

	private void ShowScreen()
	{
		GUIScreens screen = GUIController.Instance.CurrentScreen;
		if (screen == shownScreen)
		{
			return;
		}
		shownScreen = screen;
		output.WriteLine("[screen] " + screen);
		if (screen == GUIScreens.GameOverMenu && !GameOverScreen.Interrupted)
		{
			if (GameOverScreen.draw || GameOverScreen.winPlayer == null)
			{
				output.WriteLine("[game over] draw: " + Name(GameOverScreen.firstPlayer) + " and " + Name(GameOverScreen.secondPlayer));
			}
			else
			{
				output.WriteLine("[game over] winner: " + Name(GameOverScreen.winPlayer));
			}
			GameController controller = GameObject.Find("Game").GetComponent(typeof(GameController)) as GameController;
			if (controller.GameAchievements != null && controller.GameAchievements.Count > 0)
			{
				StringBuilder names = new StringBuilder();
				foreach (AchievementsSystem.Achievement a in controller.GameAchievements)
				{
					names.Append(names.Length > 0 ? ", " : "").Append(a.Name);
				}
				output.WriteLine("[game over] achievements: " + names);
			}
		}
	}

	private static string Name(Player player)
	{
		return player == null ? "nobody" : player.Name + " (" + player.Tag + ")";
	}

	private void ShowBoard()
	{
		string board = BoardText();
		if (board != shownBoard)
		{
			shownBoard = board;
			if (board != "")
			{
				output.Write(board);
			}
		}
	}

	// the balls (owner, life, tile) and the special tiles, as a map (rows i, columns j) and as lists
	public static string BoardText()
	{
		MBModel model = Combat.Model as MBModel;
		if (model == null || model.Grid == null || model.Grid.Tiles == null || (GUIController.Instance.CurrentScreen != GUIScreens.GameMenu && GUIController.Instance.CurrentScreen != GUIScreens.GameOverMenu)
			|| Combat.PlayerManager == null || Combat.TurnController == null)
		{
			return "";
		}
		int rows = 0;
		int columns = 0;
		foreach (MBTileModel tile in model.Grid.Tiles)
		{
			rows = Math.Max(rows, tile.IPos + 1);
			columns = Math.Max(columns, tile.JPos + 1);
		}
		string[,] cells = new string[rows, columns];
		StringBuilder special = new StringBuilder();
		foreach (MBTileModel tile in model.Grid.Tiles)
		{
			int type = (int)tile.Type;
			cells[tile.IPos, tile.JPos] = type < TileNames.Length ? TileNames[type] : "??";
			if (type != (int)TileType.Normal && type != (int)TileType.Obstacle)
			{
				special.Append(special.Length > 0 ? ", " : "").Append(tile.Id + " (" + tile.IPos + "," + tile.JPos + ") " + (TileType)type);
				if (tile.Tag != null && tile.Tag != "")
				{
					special.Append(" " + tile.Tag);
				}
			}
		}
		StringBuilder balls = new StringBuilder();
		foreach (MonsterBallUnit unit in model.Units)
		{
			if (unit.IsDead() || unit.TileId == -1)
			{
				continue;
			}
			TileModel tile = model.Grid.GetTile(unit.TileId);
			string owner = unit.Mode == MonsterBallUnitMode.White || unit.Owner == null ? "white" : unit.Owner.Tag;
			cells[tile.IPos, tile.JPos] = owner.Substring(0, 1) + unit.Life;
			balls.Append("  #" + unit.Id + " " + owner + " life " + unit.Life + " on " + tile.Id + " (" + tile.IPos + "," + tile.JPos + ")");
			if (unit.Mode != MonsterBallUnitMode.Normal && unit.Mode != MonsterBallUnitMode.White)
			{
				balls.Append(" " + unit.Mode);
			}
			if (unit.IsSick())
			{
				balls.Append(" sick");
			}
			balls.Append("\n");
		}
		StringBuilder text = new StringBuilder();
		Player current = Combat.TurnController.GetCurrentPlayer();
		string turn = current == null ? "no one to play" : Name(current) + " to play, AP " + current.AP;
		if (Combat.State == CombatState.Finished || Combat.State == CombatState.Draw)
		{
			turn = "game over";
		}
		text.Append("Board " + rows + "x" + columns + ", " + turn + "\n");
		text.Append("     ");
		for (int j = 0; j < columns; j++)
		{
			text.Append(("j" + j).PadRight(4));
		}
		text.Append("\n");
		for (int i = 0; i < rows; i++)
		{
			text.Append(("i" + i).PadRight(5));
			for (int j = 0; j < columns; j++)
			{
				text.Append((cells[i, j] == null ? "  " : cells[i, j]).PadRight(4));
			}
			text.Append("\n");
		}
		text.Append("Balls:\n").Append(balls);
		if (special.Length > 0)
		{
			text.Append("Special tiles: ").Append(special).Append("\n");
		}
		return text.ToString();
	}
}
