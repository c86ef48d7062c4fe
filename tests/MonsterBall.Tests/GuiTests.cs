using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using AchievementsSystem;
using MessageBrockerSystem;
using NetworkedCombatEngine;
using UnityEngine;
using Xunit;

// The GUI screens run on the engine stand-in. Their scene is not written: a test makes the few objects a screen
// uses, puts the screens in a screen set and starts the GUI as GUIInit does; clicks go through the GUI camera.
public class GuiTests : IDisposable
{
	public class Probe : MonoBehaviour
	{
		public static ArrayList calls = new ArrayList();
		void BeforeUnload(GUIScreens to) { calls.Add(name + " BeforeUnload " + to); }
		void AfterUnload(GUIScreens to) { calls.Add(name + " AfterUnload " + to); }
		void BeforeLoad(GUIScreens from) { calls.Add(name + " BeforeLoad " + from); }
		void AfterLoad(GUIScreens from) { calls.Add(name + " AfterLoad " + from); }
	}

	readonly string prefs = Path.Combine(Path.GetTempPath(), "mb-gui-" + Guid.NewGuid().ToString("N") + ".txt");
	readonly string wwwHost = EngineHost.WWWHost;
	readonly StringWriter log = new StringWriter();
	GameObject set;
	Camera guiCamera;
	Logo logo;
	Sounds sounds;
	AchievementHelper helper;
	HttpListener news;
	string newsBody, newsQuery;
	int newsStatus = 200;
	readonly Hashtable queues = typeof(MessageBroker).GetField("queues", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MessageBroker.Instance) as Hashtable;
	readonly FieldInfo repository = typeof(AchievementRepository).GetField("repository", BindingFlags.NonPublic | BindingFlags.Static);
	Hashtable oldQueues;
	object oldRepository;

	public GuiTests()
	{
		EngineHost.PrefsPath = prefs;
		EngineHost.RethrowExceptions = true;
		EngineHost.LogWriter = log;
		EngineHost.FrameTime = 0.02f;
		Restart();
	}

	public void Dispose()
	{
		if (news != null) news.Stop();
		EngineHost.WWWHost = wwwHost;
		EngineHost.RethrowExceptions = false;
		EngineHost.Reset();
		EngineHost.LogWriter = Console.Out;
		MessageBroker.Instance.Enabled = false;
		MonsterBallModel.MonsterBallInit.Difficulty = AIDifficulty.Medium;
		LevelManager.Instance.ActiveIndex = -1;
		GUIController.DestroyInstance();
		GUIController.DefaultScreen = GUIScreens.None;
		GameOverScreen.firstPlayer = GameOverScreen.secondPlayer = GameOverScreen.winPlayer = null;
		GameOverScreen.draw = false;
		// the game menus of this test's scenes leave the achievements' queue
		MessageBroker.Instance.RemoveAllSubscribers("AchievementReachedMessages");
		if (oldQueues != null)
		{
			repository.SetValue(null, oldRepository);
			queues.Clear();
			foreach (DictionaryEntry e in oldQueues) queues[e.Key] = e.Value;
		}
		Application.platform = RuntimePlatform.WindowsPlayer;
		EngineHost.PrefsPath = null;
		File.Delete(prefs);
	}

	// ---- the scene ----

	// a new start of the game: the objects every screen uses (the options are read again from the PlayerPrefs)
	void Restart()
	{
		EngineHost.Reset();
		Application.loadedLevelName = "game";
		GUIController.DestroyInstance();
		GUIController.DefaultScreen = GUIScreens.None;
		OptionsManager.ResetDefaults();
		OptionsManager.Instance.LoadOptions();
		set = EngineHost.CreatePrefab("Screens");
		GameObject common = Obj("Common", null, typeof(UnityEvents), typeof(AlignManager), typeof(AchievementHelper));
		helper = common.GetComponent<AchievementHelper>();
		helper.iconWinner = new Mesh();
		helper.levelBronze = new Mesh();
		helper.levelSilver = new Mesh();
		sounds = Obj("Sounds", null, typeof(AudioSource), typeof(Sounds)).GetComponent<Sounds>();
		sounds.sliderSound = new AudioClip();
		sounds.tileRefuse = new AudioClip();
		sounds.achievementPopup = new AudioClip();
		Obj("Lightning", null, typeof(Light), typeof(Lightning));
		Obj("Rain", null, typeof(ParticleEmitter), typeof(Rain));
		Obj("Tutorial", null, typeof(TutorialManager));
		GameObject main = Obj("Main Camera", null, typeof(Camera), typeof(AudioSource), typeof(CameraManager), typeof(CameraControl));
		main.tag = "MainCamera";
		Obj("ScreenPosition", null).tag = "ScreenPosition";
		GameObject cam = Obj("GUICamera", null, typeof(Camera));
		guiCamera = cam.camera;
		guiCamera.depth = 1f;
		GameObject lg = Obj("logo", cam);
		lg.active = false;
		logo = lg.AddComponent<Logo>();
		logo.bg = Obj("bg", lg, typeof(Renderer));
		logo.logo = Obj("animation", lg, typeof(Renderer), typeof(Animation));
		logo.logoAnimation = logo.logo.animation;
		logo.logoLite = Obj("lite", lg, typeof(Renderer));
		logo.logoDemo = Obj("demo", lg, typeof(Renderer));
		logo.backButton = Button(lg, "BackButton", new Vector3(-2.6f, -0.6f, 2f), typeof(GoToScreen));
		lg.active = true;
	}

	static GameObject Obj(string name, GameObject parent, params Type[] types)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
		}
		foreach (Type t in types)
		{
			Renderer r = go.AddComponent(t) as Renderer;
			if (r != null) r.material = new Material();
		}
		return go;
	}

	static GameObject Button(GameObject parent, string name, Vector3 local, params Type[] types)
	{
		GameObject b = Obj(name, parent, typeof(Renderer), typeof(BoxCollider));
		foreach (Type t in types) b.AddComponent(t);
		b.transform.localPosition = local;
		b.transform.localScale = Vector3.one * 0.1f;
		return b;
	}

	// a GoToScreen button shown on one screen, leading to another
	static GoToScreen Link(GameObject parent, string name, float z, GUIScreens on, GUIScreens to, params Type[] types)
	{
		GoToScreen go = Button(parent, name, new Vector3(0, 0, z), types).AddComponent<GoToScreen>();
		go.currentScreen = on;
		go.screen = to;
		return go;
	}

	static TextMesh Text(GameObject parent, string name)
	{
		return Obj(name, parent, typeof(TextMesh)).GetComponent<TextMesh>();
	}

	// a screen of the set: GUIScreen, FadeMaterials and its scripts, at its own place
	GameObject Screen(GUIScreens s, params Type[] types)
	{
		GameObject go = Obj(s.ToString(), set, typeof(GUIScreen), typeof(FadeMaterials));
		go.transform.localPosition = new Vector3(0, 100 * (int)s, 0);
		go.GetComponent<FadeMaterials>().materialsToFade = new Material[] { new Material() };
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	// the GUI prefab started as the game does: through GUIInstantiator (None), else by GUIInit at the given screen
	void StartGui(GUIScreens first)
	{
		GameObject gui = EngineHost.CreatePrefab("GUIPrefab");
		GUIInit init = gui.AddComponent<GUIInit>();
		gui.AddComponent<FadeScreen>();
		init.screenSets = new GameObject[] { set };
		init.lookForGUICamera = true;
		if (first == GUIScreens.None)
		{
			GameObject go = new GameObject("GUIInstantiator");
			go.active = false;
			go.AddComponent<GUIInstantiator>().guiPrefab = gui;
			go.active = true;
			return;
		}
		init.defaultScreen = first;
		UnityEngine.Object.Instantiate(gui).name = "GUI";
		EngineHost.RunFor(1.2f);
	}

	static GameObject Live(GUIScreens s)
	{
		return GUIController.Instance.GetScreenObject(s);
	}

	static Transform At(GUIScreens s, string path)
	{
		return Live(s).transform.Find(path);
	}

	static string TextAt(Transform t, string path)
	{
		return t.Find(path).GetComponent<TextMesh>().text;
	}

	static float Alpha(GUIScreens s)
	{
		return Live(s).GetComponent<FadeMaterials>().materialsToFade[0].color.a;
	}

	static bool RunUntil(Func<bool> condition, int frames)
	{
		for (int i = 0; i < frames && !condition(); i++)
		{
			EngineHost.Step();
			if (i % 50 == 0) Thread.Sleep(1);
		}
		return condition();
	}

	void GoTo(GUIScreens s)
	{
		GUIController.Instance.GoToScreen(s);
		EngineHost.RunFor(1.2f);
	}

	// the mouse at the screen point where the GUI camera sees the world point
	void Point(Vector3 world)
	{
		Vector3 p = guiCamera.transform.InverseTransformPoint(world);
		float tan = (float)Math.Tan(guiCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		EngineHost.SetMousePosition((p.x / (p.z * tan * guiCamera.aspect) + 1) * 0.5f * UnityEngine.Screen.width, (p.y / (p.z * tan) + 1) * 0.5f * UnityEngine.Screen.height);
	}

	// a left click there
	void Click(Vector3 world)
	{
		Point(world);
		EngineHost.PressMouseButton(0);
		EngineHost.Step();
		EngineHost.ReleaseMouseButton(0);
		EngineHost.Step();
	}

	void Click(Transform t)
	{
		Click(t.position);
	}

	void Open(Transform t)
	{
		Click(t);
		EngineHost.RunFor(1.2f);
	}

	static void On(GUIScreens s)
	{
		Assert.Equal(s, GUIController.Instance.CurrentScreen);
	}

	void Key(KeyCode key)
	{
		EngineHost.PressKey(key);
		EngineHost.Step();
	}

	// ---- start-up and navigation ----

	[Fact]
	public void StartUpRefusesTheLicenceAndFadesInTheExpiredMenu()
	{
		PlayerPrefs.SetInt("tutorialPassed", 1);
		Screen(GUIScreens.ExpiredMenu);
		Screen(GUIScreens.DemoPopupMenu);
		StartGui(GUIScreens.None);
		Assert.Contains("*** Expired", log.ToString());
		Assert.True(RunUntil(() => GUIController.Instance.State == GUIStates.ProcessingAfterTransition, 20));
		On(GUIScreens.ExpiredMenu);
		Assert.Same(Live(GUIScreens.ExpiredMenu).transform, guiCamera.transform.parent);
		Assert.True(Alpha(GUIScreens.ExpiredMenu) < 0.1f);
		Assert.True(RunUntil(() => GUIController.Instance.State == GUIStates.Ready, 20));
		Assert.InRange(Alpha(GUIScreens.ExpiredMenu), 0.1f, 0.9f);
		EngineHost.RunFor(0.5f);
		Assert.Equal(1f, Alpha(GUIScreens.ExpiredMenu));
	}

	[Fact]
	public void GoToScreenUnloadsAndLoadsInOrderAndGoBackReturns()
	{
		GameObject options = Screen(GUIScreens.OptionsMenu, typeof(Probe));
		Link(options, "credits", 0, GUIScreens.OptionsMenu, GUIScreens.CreditsMenu);
		Screen(GUIScreens.CreditsMenu, typeof(Probe), typeof(CreditsMenu));
		StartGui(GUIScreens.OptionsMenu);
		Probe.calls.Clear();

		Click(At(GUIScreens.OptionsMenu, "credits"));
		EngineHost.RunFor(0.3f);
		Assert.Equal(GUIStates.ProcessingBeforeTransition, GUIController.Instance.State);
		Assert.Equal(new object[] { "OptionsMenu BeforeUnload CreditsMenu" }, Probe.calls.ToArray());
		EngineHost.RunFor(0.5f);
		Assert.Equal(new object[] { "OptionsMenu BeforeUnload CreditsMenu", "OptionsMenu AfterUnload CreditsMenu", "CreditsMenu BeforeLoad OptionsMenu", "CreditsMenu AfterLoad OptionsMenu" }, Probe.calls.ToArray());
		On(GUIScreens.CreditsMenu);

		// the credits' back button (the logo's) returns to where the credits were opened from
		Open(logo.backButton.transform);
		On(GUIScreens.OptionsMenu);
		GUIController.Instance.GoBack();
		EngineHost.RunFor(1.2f);
		On(GUIScreens.CreditsMenu);
	}

	// ---- main menu ----

	MainMenu MainMenuScreen()
	{
		GameObject s = Screen(GUIScreens.MainMenu, typeof(MainMenu));
		MainMenu menu = s.GetComponent<MainMenu>();
		menu.quitButton = Button(s, "quit", new Vector3(0, -0.4f, 0.5f), typeof(ExitAppButton));
		menu.buyFullButton = Button(s, "buy", new Vector3(0, -0.4f, -0.5f));
		menu.versionText = Obj("version", s, typeof(TextMesh)).transform;
		menu.popupPanel = Button(s, "news", Vector3.zero, typeof(GUIButton), typeof(URLClickButton));
		menu.popupPanel.GetComponent<GUIButton>().currentScreen = GUIScreens.MainMenu;
		menu.popupPanel.GetComponent<GUIButton>().enabled = false;
		menu.newsText = Text(menu.popupPanel, "text");
		return menu;
	}

	void NewsServer()
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		news = new HttpListener();
		news.Prefixes.Add("http://127.0.0.1:" + port + "/");
		news.Start();
		EngineHost.WWWHost = "127.0.0.1:" + port;
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					HttpListenerContext c = news.GetContext();
					newsQuery = c.Request.Url.PathAndQuery;
					c.Response.StatusCode = newsStatus;
					c.Response.Close(Encoding.UTF8.GetBytes(newsBody), false);
				}
			}
			catch (Exception)
			{
				// the listener was stopped
			}
		}) { IsBackground = true }.Start();
	}

	[Fact]
	public void MainMenuShowsTheVersionAndTheNewsPopupWithItsLink()
	{
		NewsServer();
		newsBody = "OK\nNew maps are out!|http://news.example/maps";
		MainMenu menu = MainMenuScreen();
		StartGui(GUIScreens.MainMenu);
		Assert.Equal("/news.php?platform=WindowsPlayer&vendor=none&version=demo&type=DEMO", newsQuery);
		Assert.Equal("demo", At(GUIScreens.MainMenu, "version").GetComponent<TextMesh>().text);
		GameObject popup = At(GUIScreens.MainMenu, "news").gameObject;
		Assert.True(popup.active);
		Assert.Equal("New maps are out!", TextAt(popup.transform, "text"));
		EngineHost.RunFor(1f);
		Click(popup.transform);
		Assert.Contains("OpenURL: http://news.example/maps", log.ToString());
	}

	[Fact]
	public void MainMenuShowsNoPopupOnAnErrorOrAnAnswerWithoutOK()
	{
		NewsServer();
		newsStatus = 404;
		newsBody = "OK\nlost";
		MainMenuScreen();
		Screen(GUIScreens.OptionsMenu);
		StartGui(GUIScreens.MainMenu);
		GameObject popup = At(GUIScreens.MainMenu, "news").gameObject;
		Assert.False(popup.active);
		newsStatus = 200;
		newsBody = "No news today|http://news.example/";
		GoTo(GUIScreens.OptionsMenu);
		GoTo(GUIScreens.MainMenu);
		EngineHost.RunFor(1f);
		Assert.False(popup.active);
		Assert.Contains("Error loading news", log.ToString());
		Assert.Contains("Invalid response", log.ToString());
	}

	// ---- options ----

	void OptionsScreen()
	{
		GameObject s = Screen(GUIScreens.OptionsMenu);
		Bar(s, "musicVolume", 0.3f, typeof(VolumeBar));
		Bar(s, "sfxVolume", -0.3f, typeof(SfxVolumeBar));
		GameObject name = Obj("name", s, typeof(BoxCollider), typeof(TextMesh), typeof(TextfieldInput));
		name.transform.localScale = new Vector3(0.01f, 0.1f, 0.3f);
		name.GetComponent<TextMesh>().font = new Font();
		name.GetComponent<TextfieldInput>().propName = "onlineName";
	}

	static void Bar(GameObject screen, string prop, float y, Type receiver)
	{
		GameObject group = Obj(prop, screen);
		group.transform.localPosition = new Vector3(0, y, 0);
		GameObject track = Obj("track", group, typeof(BoxCollider), typeof(TrackBar), receiver);
		track.transform.localScale = new Vector3(0.01f, 0.1f, 1f);
		TrackBar bar = track.GetComponent<TrackBar>();
		bar.propName = prop;
		bar.switchObject = Obj("knob", group);
		bar.minPositionObject = Obj("min", group);
		bar.minPositionObject.transform.localPosition = new Vector3(0, 0, -0.5f);
		bar.maxPositionObject = Obj("max", group);
		bar.maxPositionObject.transform.localPosition = new Vector3(0, 0, 0.5f);
	}

	static Transform Part(string path)
	{
		return At(GUIScreens.OptionsMenu, path);
	}

	void TypeName(int deletes, string text)
	{
		Click(Part("name"));
		for (int i = 0; i < deletes; i++) Key(KeyCode.Backspace);
		EngineHost.TypeText(text);
		EngineHost.Step();
		Key(KeyCode.Return);
	}

	[Fact]
	public void OptionsAreKeptInPlayerPrefsAndBackOnTheNextStart()
	{
		OptionsScreen();
		StartGui(GUIScreens.OptionsMenu);
		Click(Part("musicVolume").TransformPoint(new Vector3(0, 0, -0.2f)));
		Click(Part("sfxVolume").TransformPoint(new Vector3(0, 0, 0.48f)));
		TypeName(6, "Ann");

		Assert.InRange(OptionsManager.Instance.MusicVolume, 0.69f, 0.71f);
		Assert.InRange(Camera.main.audio.volume, 0.69f, 0.71f);
		Assert.Equal(0f, OptionsManager.Instance.SfxVolume);
		Assert.Same(sounds.sliderSound, sounds.audio.clip);
		Assert.Equal("Ann", Part("name").GetComponent<TextMesh>().text);
		Assert.InRange(PlayerPrefs.GetFloat("musicVolume", 0), 0.69f, 0.71f);
		Assert.Equal("Ann", PlayerPrefs.GetString("onlineName", ""));

		Restart();
		OptionsScreen();
		StartGui(GUIScreens.OptionsMenu);
		Assert.InRange(Part("musicVolume/knob").localPosition.z, -0.21f, -0.19f);
		Assert.Equal(0.5f, Part("sfxVolume/knob").localPosition.z, 3);
		Assert.Equal("Ann", Part("name").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void OnlineNameRefusesACharacterTheFontLacksAndAnEmptyNameReverts()
	{
		OptionsScreen();
		StartGui(GUIScreens.OptionsMenu);
		TypeName(0, "A\u0001");
		Assert.Same(sounds.tileRefuse, sounds.audio.clip);
		Assert.Equal("Player", OptionsManager.Instance.OnlineName);
		TypeName(6, "");
		Assert.Equal("Player", Part("name").GetComponent<TextMesh>().text);
		Assert.Equal("Player", OptionsManager.Instance.OnlineName);
	}

	// ---- achievements ----

	// the achievements as on a start of the game (AchievementScreen.Awake), from this test's PlayerPrefs
	void LoadAchievements(int wins)
	{
		PlayerPrefs.SetInt("wintracker_wins", wins);
		oldQueues = queues.Clone() as Hashtable;
		oldRepository = repository.GetValue(null);
		queues.Remove("GameActionMessages");
		queues.Remove("AchievementReachedMessages");
		repository.SetValue(null, new AchievementRepository());
		AchievementRepository.Instance.Init(new PlayerPrefsTracker());
	}

	[Fact]
	public void AchievementsScreenShowsLevelAndProgressFromPlayerPrefs()
	{
		LoadAchievements(16);
		GameObject s = Screen(GUIScreens.AchievementsMenu, typeof(ScrollListController), typeof(AchievementScreen));
		ScrollListController list = s.GetComponent<ScrollListController>();
		list.currentScreen = GUIScreens.AchievementsMenu;
		list.centerPosition = Obj("centre", s).transform;
		string[] codes = { "MBDESTROYER", "MBFASTWINNER", "MBWINNER", "MBHUNGER" };
		list.objects = new GameObject[codes.Length];
		for (int i = 0; i < codes.Length; i++)
		{
			list.objects[i] = Obj(codes[i], s, typeof(MeshFilter), typeof(ScrollItem), typeof(AchievementIcon));
			Obj("IconHighlight", list.objects[i]);
			AchievementIcon icon = list.objects[i].GetComponent<AchievementIcon>();
			icon.code = codes[i];
			icon.enabledMesh = new Mesh();
			icon.disabledMesh = new Mesh();
		}
		GameObject panel = Obj("panel", s, typeof(AchievementPanel));
		Obj("TrophyLevel", Obj("TrophyLevelBG", panel), typeof(MeshFilter));
		foreach (string n in new string[] { "NameText", "DescriptionText", "NextLevelRequirement", "CurrentScore" }) Text(panel, n);
		s.GetComponent<AchievementScreen>().achievementPanel = panel;
		s.GetComponent<AchievementScreen>().listController = list;
		StartGui(GUIScreens.AchievementsMenu);

		Transform p = At(GUIScreens.AchievementsMenu, "panel");
		Assert.Equal("Winner", TextAt(p, "NameText"));
		Assert.Equal("Win as many games as\npossible!", TextAt(p, "DescriptionText"));
		Assert.Equal("Wins to date: 16", TextAt(p, "CurrentScore"));
		Assert.Equal("Gold at 30 wins", TextAt(p, "NextLevelRequirement"));
		Assert.Same(helper.levelSilver, p.Find("TrophyLevelBG/TrophyLevel").GetComponent<MeshFilter>().mesh);
		AchievementIcon winner = At(GUIScreens.AchievementsMenu, "MBWINNER").GetComponent<AchievementIcon>();
		AchievementIcon hunger = At(GUIScreens.AchievementsMenu, "MBHUNGER").GetComponent<AchievementIcon>();
		Assert.Same(winner.enabledMesh, winner.GetComponent<MeshFilter>().mesh);
		Assert.Same(hunger.disabledMesh, hunger.GetComponent<MeshFilter>().mesh);

		Live(GUIScreens.AchievementsMenu).GetComponent<ScrollListController>().ScrollUp();
		EngineHost.RunFor(1f);
		Assert.Equal("Hunger Strike", TextAt(p, "NameText"));
		Assert.Equal("Bronze at 1 wins", TextAt(p, "NextLevelRequirement"));
	}

	[Fact]
	public void ATooltipLeftAsSoonAsItShowsIsRemoved()
	{
		GameObject options = Screen(GUIScreens.OptionsMenu);
		GoToScreen credits = Link(options, "credits", 0, GUIScreens.OptionsMenu, GUIScreens.CreditsMenu);
		GameObject tip = Prefab("tip", typeof(ToolTip));
		tip.GetComponent<ToolTip>().toolTipText = Text(tip, "text");
		tip.GetComponent<ToolTip>().toolTipBG = Obj("bg", tip, typeof(Renderer));
		credits.toolTipPrefab = tip;
		credits.toolTipEnabled = true;
		Screen(GUIScreens.CreditsMenu);
		StartGui(GUIScreens.OptionsMenu);

		Point(At(GUIScreens.OptionsMenu, "credits").position);
		Assert.True(RunUntil(() => GameObject.Find("tip(Clone)") != null, 100));
		EngineHost.SetMousePosition(0, 0);
		EngineHost.RunFor(1f);

		Assert.Null(GameObject.Find("tip(Clone)"));
	}

	// ---- the game ----

	static GameObject Prefab(string name, params Type[] types)
	{
		GameObject prefab = EngineHost.CreatePrefab(name);
		foreach (Type t in types) prefab.AddComponent(t);
		return prefab;
	}

	static GameObject Ball(string name)
	{
		GameObject ball = Prefab(name, typeof(SphereCollider), typeof(Animation), typeof(BallView));
		foreach (string clip in new string[] { "takeoff", "fly", "land", "eat_takeoff", "eat_fly", "eat_fly_failed", "eat_land", "eat_land_failed", "merge_takeoff", "merge_fly", "merge_land", "eat_attacker", "idle" })
		{
			AnimationClip c = new AnimationClip();
			c.length = 0.3f;
			ball.animation.AddClip(c, clip);
		}
		BallView view = ball.GetComponent<BallView>();
		view.explosion = Prefab("explosion");
		view.fight = Prefab("fight");
		view.sickness = Prefab("sickness", typeof(SicknessFX));
		return ball;
	}

	// the board and "Game" (as in GameTests), the in-game screen and the screens it leads to
	GameObject GameScreens()
	{
		GameController.Mode = PlayerMode.AI;
		LevelManager.Instance.ActiveIndex = -1;
		MonsterBallModel.MonsterBallInit.Difficulty = AIDifficulty.Easy;
		Obj("Terrain", null, typeof(Terrain));
		Obj("TileContainer", null);
		GameObject tile = Prefab("tile", typeof(GridTile), typeof(GridTileDescriptor), typeof(GridTileTextureRenderer));
		GridTileDescriptor descriptor = tile.GetComponent<GridTileDescriptor>();
		descriptor.points = new Vector3[] { new Vector3(1, 0, 0), new Vector3(0.5f, 0, 0.866f), new Vector3(-0.5f, 0, 0.866f), new Vector3(-1, 0, 0), new Vector3(-0.5f, 0, -0.866f), new Vector3(0.5f, 0, -0.866f) };
		tile.GetComponent<GridTile>().tileDescriptor = descriptor;
		tile.GetComponent<GridTile>().states = new GridTileState[] { Obj("normal", tile, typeof(GridTileState)).GetComponent<GridTileState>() };
		tile.GetComponent<GridTileTextureRenderer>().tilePrefab = Prefab("tileMesh");
		GameObject grid = Obj("grid", null, typeof(Grid));
		grid.GetComponent<Grid>().tilePrefab = tile;
		grid.GetComponent<Grid>().scale = 3f;
		grid.AddComponent<HexGridLayout>();
		GridView gridView = grid.AddComponent<GridView>();
		gridView.typePrefabs = new GameObject[12];
		for (int i = 1; i < 12; i++) gridView.typePrefabs[i] = Prefab("tileType" + i);
		GameObject tank = gridView.typePrefabs[(int)MonsterBallModel.TileType.Bazooka];
		tank.AddComponent<Animation>();
		BazookaView bazooka = tank.AddComponent<BazookaView>();
		bazooka.fire = Obj("fire", tank).transform;
		bazooka.misslePrefab = Prefab("missile", typeof(Missile));

		GameObject s = Screen(GUIScreens.GameMenu, typeof(GameMenu));
		GameMenu menu = s.GetComponent<GameMenu>();
		GameObject popup = Prefab("popup", typeof(AchievementPopup));
		Obj("Icon", popup, typeof(MeshFilter), typeof(Renderer));
		Text(popup, "Name");
		Text(popup, "Level");
		menu.achievementPopupPrefab = popup;
		menu.turnDisplay = Obj("turns", s, typeof(TurnDisplay)).GetComponent<TurnDisplay>();
		TurnDisplay turns = menu.turnDisplay;
		turns.redTurn = Obj("redTurn", s, typeof(Renderer));
		turns.greenTurn = Obj("greenTurn", s, typeof(Renderer));
		turns.redName = Obj("redName", s, typeof(Renderer));
		turns.greenName = Obj("greenName", s, typeof(Renderer));
		menu.gameGUI = Obj("gameGUI", s);
		menu.playersGUI = Obj("playersGUI", s);
		menu.player1Name = Text(s, "player1");
		menu.player2Name = Text(s, "player2");
		menu.waiting = Obj("waiting", s);
		Obj("waiting1", menu.waiting, typeof(Renderer));
		menu.tutorialHeader = Text(s, "header");
		menu.tutorialText = Text(s, "text");
		menu.tutorialCameraHighlight = Obj("highlight", s);
		menu.endGameButton = Link(s, "end", 0.5f, GUIScreens.GameMenu, GUIScreens.ExitMenu);
		menu.gameTextPosition = s.transform;
		GameObject text = Prefab("yourTurn", typeof(Renderer), typeof(TextMesh));
		text.renderer.sharedMaterial = new Material();
		text.AddComponent<FloatingText>().textMesh = text.GetComponent<TextMesh>();
		menu.yourTurnTextPrefab = text;

		GameObject exit = Screen(GUIScreens.ExitMenu, typeof(ExitMenu));
		exit.GetComponent<ExitMenu>().exitButton = Link(exit, "yes", 0.3f, GUIScreens.ExitMenu, GUIScreens.None, typeof(ExitButton));
		exit.GetComponent<ExitMenu>().exitButton.GetComponent<ExitButton>().gameMenu = menu;
		Screen(GUIScreens.DemoPopupMenu);

		GameObject game = Obj("Game", null, typeof(BallsGameView));
		game.GetComponent<BallsGameView>().greenBallPrefab = Ball("greenBall");
		game.GetComponent<BallsGameView>().redBallPrefab = Ball("redBall");
		game.GetComponent<BallsGameView>().whiteBallPrefab = Ball("whiteBall");
		game.AddComponent<GameController>();
		return s;
	}

	[Fact]
	public void AReachedAchievementShowsItsPopupInTheGameAndTheExitMenuEndsTheGame()
	{
		LoadAchievements(4);
		GameScreens();
		StartGui(GUIScreens.GameMenu);
		Assert.True(RunUntil(() => Combat.State == CombatState.Game, 200));
		Achievement winner = AchievementRepository.Instance.GetAchievement("MBWINNER");
		winner.OnMessage(new Message(null, Message.Type.GameWon, null));
		EngineHost.Step(2);
		GameObject popup = GameObject.Find("popup(Clone)");
		Assert.Equal("Winner", TextAt(popup.transform, "Name"));
		Assert.Equal("Bronze", TextAt(popup.transform, "Level"));
		Assert.Same(sounds.achievementPopup, sounds.audio.clip);
		Assert.Contains(winner, GameObject.Find("Game").GetComponent<GameController>().GameAchievements.ToArray());
		EngineHost.RunFor(4.5f);
		Assert.Null(GameObject.Find("popup(Clone)"));

		Open(At(GUIScreens.GameMenu, "end"));
		On(GUIScreens.ExitMenu);
		Assert.Equal(CombatState.Game, Combat.State);
		Open(At(GUIScreens.ExitMenu, "yes"));
		On(GUIScreens.DemoPopupMenu);
		Assert.NotEqual(CombatState.Game, Combat.State);
	}

	[Fact]
	public void GameOverNamesTheWinnerOrADrawAndPlayNextOrReplayStartsTheNextGame()
	{
		LoadAchievements(4);
		GameScreens();
		GameObject s = Screen(GUIScreens.GameOverMenu, typeof(ScrollListController), typeof(GameOverScreen));
		GameOverScreen over = s.GetComponent<GameOverScreen>();
		over.controller = s.GetComponent<ScrollListController>();
		over.controller.currentScreen = GUIScreens.GameOverMenu;
		over.controller.centerPosition = Obj("centre", s).transform;
		over.achievementsContainer = Obj("trophies", s);
		over.achievementIconPrefab = Prefab("trophy", typeof(MeshFilter), typeof(ScrollItem), typeof(AchievementIconGameOver));
		over.achievementIconPrefab.GetComponent<AchievementIconGameOver>().levelFilter = Obj("level", over.achievementIconPrefab, typeof(MeshFilter)).GetComponent<MeshFilter>();
		over.winText = Text(s, "win");
		over.levelText = Text(s, "levelName");
		over.gameOverText = Obj("title", s).transform;
		over.player1 = Obj("player1", s).transform;
		over.player2 = Obj("player2", s).transform;
		over.firstText = Text(over.player1.gameObject, "name");
		over.secondText = Text(over.player2.gameObject, "name");
		over.rating = Obj("rating", s, typeof(Renderer));
		over.buttonPanel = Obj("buttons", s);
		over.backButton = Link(s, "back", 0.5f, GUIScreens.GameOverMenu, GUIScreens.None, typeof(EndGame)).gameObject;
		over.replayButton = Button(s, "replay", new Vector3(0, 0, 0.3f), typeof(GUIButton), typeof(ReplayButton));
		over.playNextButton = Button(s, "next", new Vector3(0, 0, -0.3f), typeof(GUIButton), typeof(ReplayButton));
		over.replayButton.GetComponent<GUIButton>().currentScreen = GUIScreens.GameOverMenu;
		over.playNextButton.GetComponent<GUIButton>().currentScreen = GUIScreens.GameOverMenu;
		over.playNextButton.GetComponent<ReplayButton>().next = true;
		StartGui(GUIScreens.GameMenu);
		Assert.True(RunUntil(() => Combat.State == CombatState.Game, 200));
		AchievementRepository.Instance.GetAchievement("MBWINNER").OnMessage(new Message(null, Message.Type.GameWon, null));

		// green wins: the game view hands the result over as BallsGameView.CheckGameOver does
		GameOverScreen.firstPlayer = Combat.PlayerManager.GetPlayerByTag("green");
		GameOverScreen.secondPlayer = Combat.PlayerManager.GetPlayerByTag("red");
		GameOverScreen.winPlayer = GameOverScreen.firstPlayer;
		GameOverScreen.draw = false;
		GameOverScreen.levelName = "Random";
		GoTo(GUIScreens.GameOverMenu);
		EngineHost.RunFor(3f);
		Transform live = Live(GUIScreens.GameOverMenu).transform;
		Assert.Equal("The winner is ...", TextAt(live, "win"));
		Assert.Equal("LEVEL: Random", TextAt(live, "levelName"));
		Assert.Equal("Player", TextAt(live, "player1/name"));
		Assert.Equal("Computer", TextAt(live, "player2/name"));
		Assert.Equal(-0.16f, live.Find("player1").localPosition.y, 3);
		Assert.Equal(-1.5f, live.Find("player2").localPosition.y, 3);
		Transform trophy = live.Find("trophies").GetChild(0);
		Assert.Same(helper.iconWinner, trophy.GetComponent<MeshFilter>().mesh);
		Assert.Same(helper.levelBronze, trophy.GetComponent<AchievementIconGameOver>().levelFilter.mesh);
		Assert.True(live.Find("replay").gameObject.active);

		Open(live.Find("next"));
		On(GUIScreens.GameMenu);
		Assert.Equal(0, LevelManager.Instance.ActiveIndex);
		Assert.True(RunUntil(() => Combat.State == CombatState.Game, 200));

		// a draw: both players drop out and only a replay is offered
		GameOverScreen.draw = true;
		GameOverScreen.winPlayer = null;
		GoTo(GUIScreens.GameOverMenu);
		EngineHost.RunFor(3f);
		Assert.Equal("Draw ...", TextAt(live, "win"));
		Assert.Equal(-1.5f, live.Find("player1").localPosition.y, 3);
		Assert.False(live.Find("next").gameObject.active);
		Open(live.Find("replay"));
		Assert.Equal(0, LevelManager.Instance.ActiveIndex);
		Assert.True(RunUntil(() => GUIController.Instance.CurrentScreen == GUIScreens.GameMenu && Combat.State == CombatState.Game, 200));
	}

	// ---- demo, buy and quit ----

	[Fact]
	public void DemoBuyOpensTheStoreAndQuitLeavesTheGame()
	{
		Application.platform = RuntimePlatform.OSXPlayer;
		MainMenu menu = MainMenuScreen();
		Link(menu.gameObject, "buyFull", 0.5f, GUIScreens.MainMenu, GUIScreens.DemoMenu);
		DemoMenu demo = Screen(GUIScreens.DemoMenu, typeof(DemoMenu)).GetComponent<DemoMenu>();
		demo.backButton = Link(demo.gameObject, "back", 0.3f, GUIScreens.None, GUIScreens.None);
		demo.buyButton = Link(demo.gameObject, "buy", -0.3f, GUIScreens.None, GUIScreens.None, typeof(BuyFullGameButton));
		DemoPopupMenu popup = Screen(GUIScreens.DemoPopupMenu, typeof(DemoPopupMenu)).GetComponent<DemoPopupMenu>();
		popup.backButton = Link(popup.gameObject, "back", 0.3f, GUIScreens.DemoPopupMenu, GUIScreens.MainMenu).gameObject;
		popup.buyButton = Link(popup.gameObject, "buy", -0.3f, GUIScreens.DemoPopupMenu, GUIScreens.DemoMenu, typeof(BuyFullGameButton)).gameObject;
		popup.demoText = Text(popup.gameObject, "text");
		StartGui(GUIScreens.MainMenu);

		Open(At(GUIScreens.MainMenu, "buyFull"));
		On(GUIScreens.DemoMenu);
		Open(At(GUIScreens.DemoMenu, "buy"));
		Assert.Contains("OpenURL: http://www.game-store.example/?buy=osx&v=none", log.ToString());
		On(GUIScreens.MainMenu);

		Open(At(GUIScreens.MainMenu, "quit"));
		On(GUIScreens.DemoPopupMenu);
		GameObject back = At(GUIScreens.DemoPopupMenu, "back").gameObject;
		Assert.False(back.active);
		EngineHost.RunFor(3f);
		Assert.False(EngineHost.QuitRequested);
		Click(back.transform);
		Assert.True(EngineHost.QuitRequested);
	}
}
