using System.Collections.Generic;
using UnityEngine;
using MonsterBallModel;

// Builds what the game's scene would hold, as the engine loads it: the root objects the code looks up by name
// ("Common", "Game", "grid", the cameras, the GUI instantiator ...) with their components, and blank placeholder
// prefabs (GUI, screens, balls, tiles, effects). Objects are made inactive, filled in, then woken in order.
public static class HostScene
{
	// the point the game view's camera looks down on, and the GUI screens, far from the board
	private static readonly Vector3 BoardCentre = new Vector3(6.5f, 0f, -5.5f);
	private static readonly float CameraHeight = 30f;
	private static readonly Vector3 ScreensPosition = new Vector3(0f, 1000f, 0f);

	private static List<GameObject> sceneObjects = new List<GameObject>();

	public static void Build()
	{
		sceneObjects.Clear();
		Application.loadedLevelName = "game";

		GameObject common = Live("Common", null);
		common.AddComponent(typeof(UnityEvents));
		common.AddComponent(typeof(AlignManager));
		common.AddComponent(typeof(AchievementHelper));
		GameObject sounds = Live("Sounds", null);
		sounds.AddComponent(typeof(AudioSource));
		Sounds soundBoard = sounds.AddComponent(typeof(Sounds)) as Sounds;
		soundBoard.ingameMusicChannel = Live("IngameMusic", sounds.transform).AddComponent(typeof(AudioSource)) as AudioSource;
		soundBoard.gameOverChannel = Live("GameOverMusic", sounds.transform).AddComponent(typeof(AudioSource)) as AudioSource;
		GameObject lightning = Live("Lightning", null);
		lightning.AddComponent(typeof(Light));
		lightning.AddComponent(typeof(Lightning));
		GameObject rain = Live("Rain", null);
		rain.AddComponent(typeof(ParticleEmitter));
		rain.AddComponent(typeof(Rain));
		Live("Tutorial", null).AddComponent(typeof(TutorialManager));

		BuildMainCamera();
		BuildGUICamera();
		Live("ScreenPosition", null).tag = "ScreenPosition";

		BuildGame();

		GameObject instantiator = Live("GUIInstantiator", null);
		GUIInstantiator gui = instantiator.AddComponent(typeof(GUIInstantiator)) as GUIInstantiator;
		gui.guiPrefab = GUIPrefab();

		foreach (GameObject go in sceneObjects)
		{
			go.active = true;
		}
	}

	//================================================================================
	// Cameras
	//================================================================================

	private static void BuildMainCamera()
	{
		GameObject menuView = Live("MenuView", null);
		menuView.transform.position = new Vector3(BoardCentre.x, 12f, BoardCentre.z - 40f);
		GameObject menuView2 = Live("MenuView2", null);
		menuView2.transform.position = new Vector3(BoardCentre.x + 40f, 12f, BoardCentre.z);
		menuView2.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
		GameObject gameView = Live("GameView", null);
		gameView.transform.position = BoardCentre + Vector3.up * CameraHeight;
		gameView.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

		GameObject cam = Live("Main Camera", null);
		cam.tag = "MainCamera";
		cam.AddComponent(typeof(Camera));
		cam.AddComponent(typeof(AudioSource));
		cam.AddComponent(typeof(CameraControl));
		CameraManager manager = cam.AddComponent(typeof(CameraManager)) as CameraManager;
		manager.menuView = menuView.transform;
		manager.menuView2 = menuView2.transform;
		manager.gameView = gameView.transform;
		cam.transform.position = menuView.transform.position;
	}

	// the GUI camera carries the logo, its back button and the demo marks (Logo.cs, GameOverScreen.cs:172)
	private static void BuildGUICamera()
	{
		GameObject guiCamera = Live("GUICamera", null);
		guiCamera.AddComponent(typeof(Camera));
		GameObject logoObject = Live("logo", guiCamera.transform);
		logoObject.transform.localPosition = new Vector3(0f, 0.3f, 1f);
		Logo logo = logoObject.AddComponent(typeof(Logo)) as Logo;
		logo.bg = Shown(Live("bg", logoObject.transform));
		logo.logo = Shown(Live("logoAnimation", logoObject.transform));
		logo.logoAnimation = logo.logo.AddComponent(typeof(Animation)) as Animation;
		logo.logoLite = Shown(Live("logoLite", logoObject.transform));
		logo.logoDemo = Shown(Live("logoDemo", logoObject.transform));
		GameObject back = Shown(Live("BackButton", logoObject.transform));
		back.AddComponent(typeof(GoToScreen));
		logo.backButton = back;
	}

	//================================================================================
	// GUI: the prefab GUIInstantiator instantiates, and the screen set GUIInit instantiates
	//================================================================================

	private static GameObject GUIPrefab()
	{
		GameObject gui = EngineHost.CreatePrefab("GUI");
		GUIInit init = gui.AddComponent(typeof(GUIInit)) as GUIInit;
		init.lookForGUICamera = true;
		init.screenSets = new GameObject[] { ScreenSet() };
		gui.AddComponent(typeof(FadeScreen));
		GameObject guiSounds = Part("Sounds", gui);
		guiSounds.AddComponent(typeof(AudioSource));
		guiSounds.AddComponent(typeof(GUISounds));
		return gui;
	}

	private static GameObject ScreenSet()
	{
		GameObject set = EngineHost.CreatePrefab("Screens");
		set.transform.position = ScreensPosition;
		AddScreen(set, GUIScreens.ExpiredMenu, 0);
		GameMenu game = BuildGameMenu(AddScreen(set, GUIScreens.GameMenu, 1));
		BuildGameOverMenu(AddScreen(set, GUIScreens.GameOverMenu, 2));
		BuildMainMenu(AddScreen(set, GUIScreens.MainMenu, 3));
		// its Awake opens the achievements (AchievementScreen.cs:24), as the scene's screen does at start
		AddScreen(set, GUIScreens.AchievementsMenu, 4).AddComponent(typeof(AchievementScreen));
		// where the game-over screen's back button leads (GameOverScreen.cs:113)
		GameObject popup = AddScreen(set, GUIScreens.DemoPopupMenu, 5);
		(popup.AddComponent(typeof(DemoPopupMenu)) as DemoPopupMenu).backButton = Shown(Part("backButton", popup));
		// where the game screen's end-game button leads: its exit button ends the game, its back button resumes it
		GameObject exit = AddScreen(set, GUIScreens.ExitMenu, 6);
		ExitMenu exitMenu = exit.AddComponent(typeof(ExitMenu)) as ExitMenu;
		GameObject exitButton = Shown(Part("exitButton", exit));
		exitMenu.exitButton = exitButton.AddComponent(typeof(GoToScreen)) as GoToScreen;
		exitMenu.exitButton.currentScreen = GUIScreens.ExitMenu;
		(exitButton.AddComponent(typeof(ExitButton)) as ExitButton).gameMenu = game;
		GoToScreen resume = Shown(Part("backButton", exit)).AddComponent(typeof(GoToScreen)) as GoToScreen;
		resume.currentScreen = GUIScreens.ExitMenu;
		resume.screen = GUIScreens.GameMenu;
		return set;
	}

	private static GameObject AddScreen(GameObject set, GUIScreens screen, int place)
	{
		GameObject go = Part(screen.ToString(), set);
		go.transform.localPosition = new Vector3(0f, 0f, place * 10f);
		go.AddComponent(typeof(GUIScreen));
		FadeMaterials fade = go.AddComponent(typeof(FadeMaterials)) as FadeMaterials;
		fade.materialsToFade = new Material[0];
		return go;
	}

	// GameMenu's public fields (GameMenu.cs:8-18); the GUI camera looks along +x from (-1,0,0) of the screen
	private static GameMenu BuildGameMenu(GameObject screen)
	{
		GameMenu menu = screen.AddComponent(typeof(GameMenu)) as GameMenu;
		menu.gameGUI = Part("gameGUI", screen);
		menu.playersGUI = Part("playersGUI", screen);
		menu.waiting = Part("waiting", screen);
		Shown(Part("waiting1", menu.waiting));
		menu.tutorialHeader = Text(Part("tutorialHeader", screen), "tutorial");
		menu.tutorialText = Text(Part("tutorialText", screen), "tutorial");
		menu.tutorialCameraHighlight = Shown(Part("tutorialCameraHighlight", screen));
		menu.player1Name = Text(Part("player1Name", menu.playersGUI), "green player");
		menu.player2Name = Text(Part("player2Name", menu.playersGUI), "red player");
		GameObject turns = Part("turnDisplay", menu.playersGUI);
		menu.turnDisplay = turns.AddComponent(typeof(TurnDisplay)) as TurnDisplay;
		menu.turnDisplay.greenTurn = Shown(Part("greenTurn", turns));
		menu.turnDisplay.redTurn = Shown(Part("redTurn", turns));
		menu.turnDisplay.greenName = Shown(Part("greenName", turns));
		menu.turnDisplay.redName = Shown(Part("redName", turns));
		GameObject endGame = Shown(Part("endGameButton", menu.gameGUI));
		menu.endGameButton = endGame.AddComponent(typeof(GoToScreen)) as GoToScreen;
		menu.endGameButton.currentScreen = GUIScreens.GameMenu;
		menu.endGameButton.screen = GUIScreens.ExitMenu;
		menu.gameTextPosition = Part("gameTextPosition", screen).transform;

		GameObject next = Shown(Part("NextTurnButton", menu.gameGUI));
		// bottom right once GameMenu.AlignElements has moved gameGUI to the screen's edge
		next.transform.localPosition = new Vector3(0f, -0.45f, 0.15f);
		next.transform.localScale = new Vector3(0.05f, 0.1f, 0.2f);
		next.AddComponent(typeof(BoxCollider));
		NextTurnButton button = next.AddComponent(typeof(NextTurnButton)) as NextTurnButton;
		button.currentScreen = GUIScreens.GameMenu;

		GameObject yourTurn = EngineHost.CreatePrefab("YourTurnText");
		Shown(yourTurn);
		FloatingText floating = yourTurn.AddComponent(typeof(FloatingText)) as FloatingText;
		floating.textMesh = Text(yourTurn, "message");
		menu.yourTurnTextPrefab = yourTurn;

		GameObject popup = EngineHost.CreatePrefab("AchievementPopup");
		Shown(Part("Icon", popup)).AddComponent(typeof(MeshFilter));
		Text(Part("Name", popup), "achievement");
		Text(Part("Level", popup), "achievement level");
		popup.AddComponent(typeof(AchievementPopup));
		menu.achievementPopupPrefab = popup;
		return menu;
	}

	// MainMenu's public fields (MainMenu.cs:6-17): where the tutorial ends; it also asks the news server
	private static void BuildMainMenu(GameObject screen)
	{
		MainMenu menu = screen.AddComponent(typeof(MainMenu)) as MainMenu;
		menu.quitButton = Shown(Part("quitButton", screen));
		menu.buyFullButton = Shown(Part("buyFullButton", screen));
		menu.versionText = Text(Part("versionText", screen), "version").transform;
		menu.popupPanel = Shown(Part("popupPanel", screen));
		(menu.popupPanel.AddComponent(typeof(GUIButton)) as GUIButton).currentScreen = GUIScreens.MainMenu;
		menu.popupPanel.AddComponent(typeof(URLClickButton));
		menu.newsText = Text(Part("newsText", menu.popupPanel), "news");
	}

	// GameOverScreen's public fields (GameOverScreen.cs:15-37)
	private static void BuildGameOverMenu(GameObject screen)
	{
		GameOverScreen over = screen.AddComponent(typeof(GameOverScreen)) as GameOverScreen;
		ScrollListController list = screen.AddComponent(typeof(ScrollListController)) as ScrollListController;
		list.currentScreen = GUIScreens.GameOverMenu;
		list.centerPosition = Part("achievementsCentre", screen).transform;
		over.controller = list;
		over.achievementsContainer = Part("achievementsContainer", screen);
		over.winnerPosition = Part("winnerPosition", screen).transform;
		over.gameOverText = Part("gameOverText", screen).transform;
		over.winText = Text(Part("winText", screen), "game over");
		over.levelText = Text(Part("levelText", screen), "game over");
		over.player1 = Part("player1", screen).transform;
		over.player2 = Part("player2", screen).transform;
		over.firstText = Text(Part("firstText", over.player1.gameObject), "game over, green");
		over.secondText = Text(Part("secondText", over.player2.gameObject), "game over, red");

		GameObject rating = Shown(Part("rating", screen));
		for (int i = 1; i <= 5; i++)
		{
			Shown(Part("star" + i, rating)).AddComponent(typeof(MeshFilter));
		}
		MapRatingVotePanel vote = rating.AddComponent(typeof(MapRatingVotePanel)) as MapRatingVotePanel;
		vote.voteButton = Shown(Part("voteButton", rating));
		vote.ratingText = Text(Part("ratingText", rating), "rating");
		rating.AddComponent(typeof(RatingDisplay));
		over.rating = rating;

		over.buttonPanel = Part("buttonPanel", screen);
		over.backButton = Shown(Part("backButton", over.buttonPanel));
		GoToScreen back = over.backButton.AddComponent(typeof(GoToScreen)) as GoToScreen;
		back.currentScreen = GUIScreens.GameOverMenu;
		over.backButton.AddComponent(typeof(EndGame));
		over.replayButton = Shown(Part("replayButton", over.buttonPanel));
		over.replayButton.AddComponent(typeof(ReplayButton));
		over.playNextButton = Shown(Part("playNextButton", over.buttonPanel));
		(over.playNextButton.AddComponent(typeof(ReplayButton)) as ReplayButton).next = true;

		GameObject icon = EngineHost.CreatePrefab("AchievementIcon");
		Shown(icon).AddComponent(typeof(MeshFilter));
		AchievementIconGameOver iconView = icon.AddComponent(typeof(AchievementIconGameOver)) as AchievementIconGameOver;
		iconView.levelFilter = Shown(Part("level", icon)).AddComponent(typeof(MeshFilter)) as MeshFilter;
		icon.AddComponent(typeof(ScrollItem));
		over.achievementIconPrefab = icon;
	}

	//================================================================================
	// Game: "Game" with GameController + BallsGameView, and "grid" with its tile prefab
	//================================================================================

	private static void BuildGame()
	{
		Live("Terrain", null).AddComponent(typeof(Terrain));
		Live("TileContainer", null);
		Live("container_selection", null);
		Live("container_target", null);

		GameObject gridObject = Live("grid", null);
		Grid grid = gridObject.AddComponent(typeof(Grid)) as Grid;
		grid.tilePrefab = TilePrefab();
		gridObject.AddComponent(typeof(HexGridLayout));
		GridView gridView = gridObject.AddComponent(typeof(GridView)) as GridView;
		// one placeholder per TileType value; the normal tile and the hole carry none
		gridView.typePrefabs = new GameObject[12];
		for (int i = 0; i < gridView.typePrefabs.Length; i++)
		{
			if (i != (int)TileType.Normal && i != (int)TileType.Obstacle)
			{
				gridView.typePrefabs[i] = Shown(EngineHost.CreatePrefab(((TileType)i).ToString()));
			}
		}
		GameObject tank = gridView.typePrefabs[(int)TileType.Bazooka];
		Clips(tank.AddComponent(typeof(Animation)) as Animation, "shoot");
		BazookaView bazooka = tank.AddComponent(typeof(BazookaView)) as BazookaView;
		bazooka.fire = Part("fire", tank).transform;
		bazooka.fire.localPosition = new Vector3(0f, 1f, 1f);
		GameObject missile = Shown(EngineHost.CreatePrefab("missile"));
		(missile.AddComponent(typeof(Missile)) as Missile).explosion = Effect("missileExplosion");
		bazooka.misslePrefab = missile;

		GameObject game = Live("Game", null);
		game.AddComponent(typeof(GameController));
		BallsGameView view = game.AddComponent(typeof(BallsGameView)) as BallsGameView;
		view.greenBallPrefab = BallPrefab("greenBall");
		view.redBallPrefab = BallPrefab("redBall");
		view.whiteBallPrefab = BallPrefab("whiteBall");
	}

	// a hex tile of radius 1 (HexGridLayout spaces them 1.5 and 1.732 apart) with its states
	private static GameObject TilePrefab()
	{
		GameObject tile = EngineHost.CreatePrefab("tile");
		GridTileDescriptor descriptor = tile.AddComponent(typeof(GridTileDescriptor)) as GridTileDescriptor;
		descriptor.points = new Vector3[6];
		for (int k = 0; k < 6; k++)
		{
			float a = k * 60f * Mathf.Deg2Rad;
			descriptor.points[k] = new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a));
		}
		GridTile gridTile = tile.AddComponent(typeof(GridTile)) as GridTile;
		gridTile.tileDescriptor = descriptor;
		gridTile.yOffset = 0.5f;
		string[] states = { "normal", "selected", "target" };
		gridTile.states = new GridTileState[states.Length];
		for (int k = 0; k < states.Length; k++)
		{
			gridTile.states[k] = Part(states[k], tile).AddComponent(typeof(GridTileState)) as GridTileState;
			if (k > 0)
			{
				gridTile.states[k].stateMeshObject = Shown(EngineHost.CreatePrefab(states[k] + "Mesh"));
			}
		}
		GridTileTextureRenderer tileRenderer = tile.AddComponent(typeof(GridTileTextureRenderer)) as GridTileTextureRenderer;
		tileRenderer.tilePrefab = Shown(EngineHost.CreatePrefab("tileMesh"));
		return tile;
	}

	// a ball: collider for the clicks, the animations BallView plays, and its effects
	private static GameObject BallPrefab(string name)
	{
		GameObject ball = Shown(EngineHost.CreatePrefab(name));
		// within its own tile (1.732 between centres) at maxScale 5
		(ball.AddComponent(typeof(SphereCollider)) as SphereCollider).radius = 0.17f;
		Clips(ball.AddComponent(typeof(Animation)) as Animation, "takeoff", "fly", "land", "eat_takeoff", "eat_fly", "eat_fly_failed",
			"eat_land", "eat_land_failed", "merge_takeoff", "merge_fly", "merge_land", "eat_attacker", "idle");
		BallView view = ball.AddComponent(typeof(BallView)) as BallView;
		view.normalMesh = Shown(Part("normalMesh", ball));
		view.staticMesh = Shown(Part("staticMesh", ball));
		view.explosion = Effect("explosion");
		view.fight = Effect("fight");
		view.sickness = Shown(EngineHost.CreatePrefab("sickness"));
		view.sickness.AddComponent(typeof(SicknessFX));
		return ball;
	}

	// an effect that goes by itself after a while
	private static GameObject Effect(string name)
	{
		GameObject effect = Shown(EngineHost.CreatePrefab(name));
		effect.AddComponent(typeof(BallExplosion));
		return effect;
	}

	private static void Clips(Animation animation, params string[] names)
	{
		foreach (string name in names)
		{
			AnimationClip clip = new AnimationClip();
			clip.length = 0.3f;
			animation.AddClip(clip, name);
		}
	}

	//================================================================================
	// Helpers
	//================================================================================

	// a scene object, asleep until Build wakes it (so its fields can be filled first, as a scene's are)
	private static GameObject Live(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		if (parent != null)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
		}
		sceneObjects.Add(go);
		return go;
	}

	// an object inside a prefab: made asleep, then moved under the prefab, where it gets no messages
	private static GameObject Part(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.active = true;
		return go;
	}

	// a visible object: a renderer with its own material
	private static GameObject Shown(GameObject go)
	{
		Renderer renderer = go.AddComponent(typeof(Renderer)) as Renderer;
		renderer.sharedMaterial = new Material();
		return go;
	}

	// a text the player reads: a TextMesh with a renderer, printed by ScreenText when it changes
	private static TextMesh Text(GameObject go, string label)
	{
		if (go.renderer == null)
		{
			Shown(go);
		}
		TextMesh mesh = go.AddComponent(typeof(TextMesh)) as TextMesh;
		ScreenText screenText = go.AddComponent(typeof(ScreenText)) as ScreenText;
		screenText.label = label;
		return mesh;
	}
}
