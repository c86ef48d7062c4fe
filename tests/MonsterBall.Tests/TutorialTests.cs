using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AchievementsSystem;
using MessageBrockerSystem;
using MonsterBallModel;
using NetworkedCombatEngine;
using UnityEngine;
using Xunit;

// The tutorial played from the game screen as the start plays it: GameMenu sends "StartGame", GameController runs
// Mode Tutorial (TutorialGame -> BeforeStart -> TutorialManager.InitTutorial), the game view shows the boards, and
// the player clicks balls and tiles through the main camera and drags the camera. The scene holds only the objects
// these scripts look up (no scene file exists).
public class TutorialTests : IDisposable
{
	readonly string prefs = Path.Combine(Path.GetTempPath(), "mb-tutorial-" + Guid.NewGuid().ToString("N") + ".txt");
	readonly List<string> headers = new List<string>();
	readonly Dictionary<string, string> texts = new Dictionary<string, string>();
	bool brokerOnInTutorial;
	Camera cam;

	public TutorialTests()
	{
		EngineHost.Reset();
		EngineHost.PrefsPath = prefs;
		EngineHost.FrameTime = 0.02f;
		EngineHost.RethrowExceptions = true;
		EngineHost.LogWriter = TextWriter.Null;
		Application.loadedLevelName = "game";
		GUIController.DestroyInstance();
		GUIController.DefaultScreen = GUIScreens.None;
		BuildScene();
		Assert.True(Run(() => Screen == GUIScreens.MainMenu && GUIController.Instance.State == GUIStates.Ready, 5f));
	}

	public void Dispose()
	{
		EngineHost.RethrowExceptions = false;
		EngineHost.Reset();
		EngineHost.LogWriter = Console.Out;
		EngineHost.PrefsPath = null;
		GUIController.DestroyInstance();
		GUIController.DefaultScreen = GUIScreens.None;
		MessageBroker.Instance.Enabled = false;
		GameController.Mode = PlayerMode.AI;
		GameController.NextTurnDisabled = false;
		// the game menus of this test's scenes leave the achievements' queue
		MessageBroker.Instance.RemoveAllSubscribers("AchievementReachedMessages");
		File.Delete(prefs);
	}

	// ---- the scene ----

	static GameObject Obj(string name, GameObject parent, params Type[] types)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		foreach (Type t in types)
		{
			Renderer r = go.AddComponent(t) as Renderer;
			if (r != null) r.material = new Material();
		}
		return go;
	}

	static GameObject Prefab(string name, params Type[] types)
	{
		GameObject prefab = EngineHost.CreatePrefab(name);
		foreach (Type t in types) prefab.AddComponent(t);
		return prefab;
	}

	static T Get<T>(GameObject go) where T : Component
	{
		return go.GetComponent(typeof(T)) as T;
	}

	static GameObject AddScreen(GameObject set, GUIScreens screen)
	{
		GameObject go = Obj(screen.ToString(), set, typeof(GUIScreen), typeof(FadeMaterials));
		Get<FadeMaterials>(go).materialsToFade = new Material[0];
		return go;
	}

	GameObject Ball(string name)
	{
		GameObject ball = Prefab(name, typeof(SphereCollider), typeof(Animation), typeof(BallView));
		foreach (string clip in new string[] { "takeoff", "fly", "land", "eat_takeoff", "eat_fly", "eat_fly_failed", "eat_land", "eat_land_failed", "merge_takeoff", "merge_fly", "merge_land", "eat_attacker", "idle" })
		{
			AnimationClip c = new AnimationClip();
			c.length = 0.3f;
			ball.animation.AddClip(c, clip);
		}
		BallView view = Get<BallView>(ball);
		view.explosion = Prefab("explosion");
		view.fight = Prefab("fight");
		view.sickness = Prefab("sickness", typeof(SicknessFX));
		return ball;
	}

	void BuildScene()
	{
		Obj("Common", null, typeof(UnityEvents), typeof(AlignManager));
		Obj("Sounds", null, typeof(AudioSource), typeof(Sounds));
		Obj("Lightning", null, typeof(Light), typeof(Lightning));
		Obj("Tutorial", null, typeof(TutorialManager));
		Obj("ScreenPosition", null).tag = "ScreenPosition";

		// the main camera looks straight down on the boards
		GameObject main = Obj("Main Camera", null, typeof(Camera), typeof(AudioSource), typeof(CameraManager), typeof(CameraControl));
		main.tag = "MainCamera";
		cam = main.camera;
		cam.orthographic = true;
		cam.orthographicSize = 16f;
		main.transform.position = new Vector3(12f, 50f, -11f);
		main.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

		GameObject guiCamera = Obj("GUICamera", null, typeof(Camera));
		GameObject lg = Obj("logo", guiCamera);
		lg.active = false;
		Logo logo = lg.AddComponent(typeof(Logo)) as Logo;
		logo.bg = Obj("bg", lg, typeof(Renderer));
		logo.logo = Obj("animation", lg, typeof(Renderer), typeof(Animation));
		logo.logoAnimation = logo.logo.animation;
		logo.logoLite = Obj("lite", lg, typeof(Renderer));
		logo.logoDemo = Obj("demo", lg, typeof(Renderer));
		logo.backButton = Obj("BackButton", lg, typeof(Renderer), typeof(GoToScreen));
		lg.active = true;

		// the screen set: a bare main menu and the game screen with GameMenu's fields
		GameObject set = EngineHost.CreatePrefab("Screens");
		AddScreen(set, GUIScreens.MainMenu);
		GameObject screen = AddScreen(set, GUIScreens.GameMenu);
		GameMenu menu = screen.AddComponent(typeof(GameMenu)) as GameMenu;
		menu.gameGUI = Obj("gameGUI", screen);
		menu.playersGUI = Obj("playersGUI", screen);
		menu.waiting = Obj("waiting", screen);
		Obj("waiting1", menu.waiting, typeof(Renderer));
		menu.tutorialHeader = Get<TextMesh>(Obj("header", screen, typeof(Renderer), typeof(TextMesh)));
		menu.tutorialText = Get<TextMesh>(Obj("text", screen, typeof(Renderer), typeof(TextMesh)));
		menu.tutorialCameraHighlight = Obj("highlight", screen, typeof(Renderer));
		menu.player1Name = Get<TextMesh>(Obj("player1", screen, typeof(TextMesh)));
		menu.player2Name = Get<TextMesh>(Obj("player2", screen, typeof(TextMesh)));
		GameObject turns = Obj("turns", screen);
		TurnDisplay turnDisplay = turns.AddComponent(typeof(TurnDisplay)) as TurnDisplay;
		turnDisplay.redTurn = Obj("redTurn", turns, typeof(Renderer));
		turnDisplay.greenTurn = Obj("greenTurn", turns, typeof(Renderer));
		turnDisplay.redName = Obj("redName", turns, typeof(Renderer));
		turnDisplay.greenName = Obj("greenName", turns, typeof(Renderer));
		menu.turnDisplay = turnDisplay;
		menu.endGameButton = Get<GoToScreen>(Obj("endGame", menu.gameGUI, typeof(Renderer), typeof(GoToScreen)));
		menu.gameTextPosition = screen.transform;
		GameObject text = Prefab("yourTurn", typeof(Renderer), typeof(TextMesh), typeof(FloatingText));
		text.renderer.sharedMaterial = new Material();
		Get<FloatingText>(text).textMesh = Get<TextMesh>(text);
		menu.yourTurnTextPrefab = text;

		// the board: hex tiles of radius 3 (a big ball stays on its own tile) with a placeholder per special tile type
		Obj("Terrain", null, typeof(Terrain));
		Obj("TileContainer", null);
		GameObject tile = Prefab("tile", typeof(GridTile), typeof(GridTileDescriptor), typeof(GridTileTextureRenderer));
		GridTileDescriptor descriptor = Get<GridTileDescriptor>(tile);
		descriptor.points = new Vector3[6];
		for (int k = 0; k < 6; k++)
		{
			descriptor.points[k] = new Vector3(Mathf.Cos(k * Mathf.PI / 3), 0f, Mathf.Sin(k * Mathf.PI / 3));
		}
		GridTile gridTile = Get<GridTile>(tile);
		gridTile.tileDescriptor = descriptor;
		GameObject normal = new GameObject("normal");
		normal.transform.parent = tile.transform;
		gridTile.states = new GridTileState[] { normal.AddComponent(typeof(GridTileState)) as GridTileState };
		Get<GridTileTextureRenderer>(tile).tilePrefab = Prefab("tileMesh");
		GameObject gridObject = Obj("grid", null, typeof(Grid), typeof(HexGridLayout), typeof(GridView));
		Get<Grid>(gridObject).tilePrefab = tile;
		Get<Grid>(gridObject).scale = 3f;
		GridView gridView = Get<GridView>(gridObject);
		gridView.typePrefabs = new GameObject[12];
		for (int i = 3; i < gridView.typePrefabs.Length; i++)
		{
			gridView.typePrefabs[i] = Prefab("tileType" + i);
		}

		GameObject game = new GameObject("Game");
		BallsGameView view = game.AddComponent(typeof(BallsGameView)) as BallsGameView;
		view.greenBallPrefab = Ball("greenBall");
		view.redBallPrefab = Ball("redBall");
		view.whiteBallPrefab = Ball("whiteBall");
		game.AddComponent(typeof(GameController));

		GameObject gui = new GameObject("GUI");
		gui.AddComponent(typeof(FadeScreen));
		GUIInit init = gui.AddComponent(typeof(GUIInit)) as GUIInit;
		init.screenSets = new GameObject[] { set };
		init.lookForGUICamera = true;
		init.defaultScreen = GUIScreens.MainMenu;
	}

	// ---- playing ----

	static GUIScreens Screen
	{
		get { return GUIController.Instance.CurrentScreen; }
	}

	static MBModel Model
	{
		get { return Combat.Model as MBModel; }
	}

	static string Header
	{
		get { return GameMenu.Instance == null ? "" : GameMenu.Instance.tutorialHeader.text; }
	}

	// steps frames until the condition holds (at most the given game seconds), noting each new tutorial header
	bool Run(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds; t += EngineHost.FrameTime)
		{
			if (done()) return true;
			EngineHost.Step();
			string h = Header;
			if (h != "" && (headers.Count == 0 || headers[headers.Count - 1] != h))
			{
				headers.Add(h);
			}
			if (h != "") texts[h] = GameMenu.Instance.tutorialText.text;
			brokerOnInTutorial |= MessageBroker.Instance.Enabled && GameController.Mode == PlayerMode.Tutorial && Combat.State == CombatState.Game;
		}
		return done();
	}

	// the game view waits for a click (its own private test, read as the host reads it)
	static bool ViewIdle()
	{
		BallsGameView view = Get<BallsGameView>(GameObject.Find("Game"));
		return (bool)typeof(BallsGameView).GetProperty("Idle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view, null);
	}

	// waits for a step's text, the balls to settle and the text to fade in
	void Until(string header)
	{
		Assert.True(Run(() => Header.StartsWith(header) && ViewIdle(), 40f), "no \"" + header + "\", last: " + Header + ", balls: " + Balls());
		EngineHost.RunFor(1f);
	}

	void Click(Vector3 world)
	{
		Vector3 d = world - cam.transform.position;
		float x = Vector3.Dot(d, cam.transform.right) / (cam.orthographicSize * cam.aspect);
		float y = Vector3.Dot(d, cam.transform.up) / cam.orthographicSize;
		EngineHost.SetMousePosition((x + 1f) / 2f * UnityEngine.Screen.width, (y + 1f) / 2f * UnityEngine.Screen.height);
		EngineHost.PressMouseButton(0);
		EngineHost.Step();
		EngineHost.ReleaseMouseButton(0);
		EngineHost.Step();
	}

	// the player selects the ball on (i,j), then clicks the tile (ti,tj)
	void Move(int i, int j, int ti, int tj)
	{
		Assert.True(Run(ViewIdle, 30f));
		Grid grid = Get<Grid>(GameObject.Find("grid"));
		Click(grid.GetTile(Model.Grid.GetTile(i, j).Id).GetWorldCenter());
		Click(grid.GetTile(Model.Grid.GetTile(ti, tj).Id).GetWorldCenter());
		EngineHost.RunFor(0.5f);
	}

	// the camera control's inputs: a left drag pans, the wheel zooms, a right drag rotates (in a corner, off the board)
	void Drag(int button)
	{
		EngineHost.SetMousePosition(10f, 10f);
		EngineHost.Step();
		EngineHost.PressMouseButton(button);
		EngineHost.Step();
		for (int k = 1; k <= 5; k++)
		{
			EngineHost.SetMousePosition(10f + k * 10f, 10f + k * 4f);
			EngineHost.Step();
		}
		EngineHost.ReleaseMouseButton(button);
		EngineHost.Step();
	}

	void Zoom()
	{
		EngineHost.SetAxis("Mouse ScrollWheel", 0.1f);
		EngineHost.Step();
		EngineHost.SetAxis("Mouse ScrollWheel", 0f);
		EngineHost.Step();
	}

	// the live balls: owner's first letter, life and tile
	static string Balls()
	{
		string s = "";
		foreach (MonsterBallUnit u in Model.GetAlifeUnits())
		{
			TileModel t = Model.Grid.GetTile(u.TileId);
			s += " " + u.Owner.Tag[0] + u.Life + "@" + t.IPos + "," + t.JPos;
		}
		return s.Trim();
	}

	// the PlayerPrefs lines the achievements keep (all but the tutorial's, the save slots' and the phone call's)
	string AchievementPrefs()
	{
		string s = "";
		foreach (string line in File.ReadAllLines(prefs))
		{
			if (!line.Contains("tutorialPassed") && !line.Contains("saveSlot") && !line.Contains("phoneCalled")) s += line + "\n";
		}
		return s;
	}

	// ---- tests ----

	[Fact]
	public void TutorialRunsThroughItsThreeBoardsAndReturnsToTheMenu()
	{
		// a game against the computer has left the achievements on
		AchievementRepository.Instance.Init(new PlayerPrefsTracker());
		MessageBroker.Instance.Enabled = true;
		PlayerPrefs.SetInt("tutorialPassed", 0);
		string achievements = AchievementPrefs();

		GameController.Mode = PlayerMode.Tutorial;
		GUIController.Instance.GoToScreen(GUIScreens.GameMenu);

		// board 0: a move too far does not pass the step; a move onto (1,1) does
		Until("Selecting and moving balls");
		Assert.Equal("g7@2,2", Balls());
		Move(2, 2, 4, 4);
		EngineHost.RunFor(5f);
		Assert.Equal("g7@2,2", Balls());
		Assert.Equal("Selecting and moving balls", Header);
		// camera moves before the camera step count for nothing there
		Drag(0);
		Zoom();
		Drag(1);
		Move(2, 2, 1, 1);
		Assert.Equal("g7@1,1", Balls());
		Zoom();

		// the camera step passes once the view is panned, zoomed and rotated
		Until("Camera Movement");
		Assert.True(GameMenu.Instance.tutorialCameraHighlight.active);
		Drag(0);
		Zoom();
		EngineHost.RunFor(3f);
		Assert.Equal("Camera Movement", Header);
		Drag(1);

		// board 1: attacking, then the computer gives the turn back and the next ball is attacked
		Until("Attacking");
		Assert.False(GameMenu.Instance.tutorialCameraHighlight.active);
		Assert.Equal("g7@0,3 r3@2,3 r3@4,3", Balls());
		Move(0, 3, 2, 3);
		Until("Beware...");
		Assert.Equal("You", Combat.TurnController.GetCurrentPlayer().Name);
		Move(2, 3, 4, 3);
		Until("Size matters");
		Assert.Equal("g7@0,3 r7@2,3", Balls());
		Move(0, 3, 2, 3);

		// merging: attacking alone twice fails and replays the step on a new board; merging first wins
		Until("Merging");
		Assert.Equal("g3@0,3 g3@1,3 r5@3,3", Balls());
		Move(1, 3, 3, 3);
		Move(0, 3, 1, 3);
		Move(1, 3, 3, 3);
		Until("Failed.");
		Assert.Equal("Please try again...", texts["Failed."]);
		Until("Merging");
		Assert.Equal("g3@0,3 g3@1,3 r5@3,3", Balls());
		Move(0, 3, 1, 3);
		Move(1, 3, 3, 3);

		// board 2: the catapult throws the ball onto the enemy, then the splitter cuts it in two
		Until("Catapult");
		Assert.Equal("g4@0,3 r2@4,2", Balls());
		Move(0, 3, 0, 2);
		Until("Split");
		Assert.Equal("g6@4,2", Balls());
		Move(4, 2, 3, 2);
		Assert.Equal(2, Model.GetAlifeUnits().Count);

		Assert.True(Run(() => Header == "Tutorial completed!", 10f));
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialPassed", 0));
		Assert.True(Run(() => Screen == GUIScreens.MainMenu && GUIController.Instance.State == GUIStates.Ready, 15f));
		Assert.Equal(CombatState.Challenge, Combat.State);
		Assert.Equal("", Header);

		headers.RemoveAll(h => h == "Good." || h == "Nice." || h == "Good job." || h == "Wonderful.");
		Assert.Equal(new string[] { "Welcome!", "The basics.", "Selecting and moving balls", "Camera Movement",
			"The etiquette of fine\n                        monster dining...", "Attacking", "Beware...", "Size matters", "Merging",
			"Failed.", "Merging", "Special Tiles", "Catapult", "Split", "Tutorial completed!" }, headers.ToArray());

		// achievements did not move
		Assert.False(brokerOnInTutorial);
		Assert.Equal(achievements, AchievementPrefs());
		Assert.Empty(Get<GameController>(GameObject.Find("Game")).GameAchievements);

		// the next game takes the player's input again
		GameController.Mode = PlayerMode.Hotseat;
		GUIController.Instance.GoToScreen(GUIScreens.GameMenu);
		Assert.True(Run(() => Combat.State == CombatState.Game && ViewIdle(), 10f));
		Player first = Combat.TurnController.GetCurrentPlayer();
		GameObject.Find("Game").SendMessage("NextTurn", false);
		Assert.True(Run(() => Combat.TurnController.GetCurrentPlayer() != first, 10f));
	}
}
