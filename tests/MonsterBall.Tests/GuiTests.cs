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
		if (parent != null) go.transform.parent = parent.transform;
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

	// a left click at the screen point where the GUI camera sees the world point
	void Click(Vector3 world)
	{
		Vector3 p = guiCamera.transform.InverseTransformPoint(world);
		float tan = (float)Math.Tan(guiCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		EngineHost.SetMousePosition((p.x / (p.z * tan * guiCamera.aspect) + 1) * 0.5f * UnityEngine.Screen.width, (p.y / (p.z * tan) + 1) * 0.5f * UnityEngine.Screen.height);
		EngineHost.PressMouseButton(0);
		EngineHost.Step();
		EngineHost.ReleaseMouseButton(0);
		EngineHost.Step();
	}

	void Click(GameObject go)
	{
		Click(go.transform.position);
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
		Assert.Equal(GUIScreens.ExpiredMenu, GUIController.Instance.CurrentScreen);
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
		GoToScreen toCredits = Button(options, "credits", Vector3.zero, typeof(GoToScreen)).GetComponent<GoToScreen>();
		toCredits.currentScreen = GUIScreens.OptionsMenu;
		toCredits.screen = GUIScreens.CreditsMenu;
		Screen(GUIScreens.CreditsMenu, typeof(Probe), typeof(CreditsMenu));
		StartGui(GUIScreens.OptionsMenu);
		Probe.calls.Clear();

		Click(Live(GUIScreens.OptionsMenu).transform.Find("credits").gameObject);
		EngineHost.RunFor(0.3f);
		Assert.Equal(GUIStates.ProcessingBeforeTransition, GUIController.Instance.State);
		Assert.Equal(new object[] { "OptionsMenu BeforeUnload CreditsMenu" }, Probe.calls.ToArray());
		EngineHost.RunFor(0.5f);
		Assert.Equal(new object[] { "OptionsMenu BeforeUnload CreditsMenu", "OptionsMenu AfterUnload CreditsMenu", "CreditsMenu BeforeLoad OptionsMenu", "CreditsMenu AfterLoad OptionsMenu" }, Probe.calls.ToArray());
		Assert.Equal(GUIScreens.CreditsMenu, GUIController.Instance.CurrentScreen);

		// the credits' back button (the logo's) returns to where the credits were opened from
		Click(logo.backButton);
		EngineHost.RunFor(1.2f);
		Assert.Equal(GUIScreens.OptionsMenu, GUIController.Instance.CurrentScreen);
		GUIController.Instance.GoBack();
		EngineHost.RunFor(1.2f);
		Assert.Equal(GUIScreens.CreditsMenu, GUIController.Instance.CurrentScreen);
		Assert.Equal(GUIScreens.OptionsMenu, GUIController.Instance.PreviousScreen);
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
					byte[] body = Encoding.UTF8.GetBytes(newsBody);
					c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				}
			}
			catch (Exception)
			{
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
		Assert.Equal("demo", Live(GUIScreens.MainMenu).transform.Find("version").GetComponent<TextMesh>().text);
		GameObject popup = Live(GUIScreens.MainMenu).transform.Find("news").gameObject;
		Assert.True(popup.active);
		Assert.Equal("New maps are out!", popup.transform.Find("text").GetComponent<TextMesh>().text);
		EngineHost.RunFor(1f);
		Click(popup);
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
		GameObject popup = Live(GUIScreens.MainMenu).transform.Find("news").gameObject;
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
		return Live(GUIScreens.OptionsMenu).transform.Find(path);
	}

	void TypeName(int deletes, string text)
	{
		Click(Part("name").gameObject);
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
		Assert.Equal(0f, Part("musicVolume/knob").localPosition.z, 3);
		Click(Part("musicVolume").TransformPoint(new Vector3(0, 0, -0.2f)));
		{ Ray ray = guiCamera.ScreenPointToRay(Input.mousePosition); RaycastHit hit; bool b = Physics.Raycast(ray, out hit, Mathf.Infinity); RaycastHit h2; Transform tr = Part("musicVolume/track"); bool b2 = Physics.Raycast(new Vector3(-1, 4100.3f, -0.2f), Vector3.right, out h2, 100f); throw new Exception("DEBUG par " + (tr.parent == null ? "none" : tr.parent.name + tr.parent.position + tr.localPosition) + " knob " + Part("musicVolume/knob").position + b2 + " trk " + tr.position + tr.lossyScale + tr.gameObject.active + (tr.collider != null) + " ray " + ray.origin + ray.direction + " " + Input.mousePosition + " " + b + " " + (b ? hit.transform.name + " " + hit.point : "") + " cam " + guiCamera.transform.position + " track " + Part("musicVolume").position + " " + GUIController.Instance.State + GUIController.Instance.CurrentScreen + " exc " + EngineHost.LastException); }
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
		Assert.InRange(OptionsManager.Instance.MusicVolume, 0.69f, 0.71f);
		Assert.InRange(Part("musicVolume/knob").localPosition.z, -0.21f, -0.19f);
		Assert.Equal(0.5f, Part("sfxVolume/knob").localPosition.z, 3);
		Assert.Equal("Ann", Part("name").GetComponent<TextMesh>().text);
		Assert.Equal("Ann", OptionsManager.Instance.OnlineName);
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

	// the achievements as on a start of the game, from this test's PlayerPrefs
	static void LoadAchievements(int wins)
	{
		PlayerPrefs.SetInt("wintracker_wins", wins);
		typeof(AchievementRepository).GetField("repository", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new AchievementRepository());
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

		Transform p = Live(GUIScreens.AchievementsMenu).transform.Find("panel");
		Assert.Equal("Winner", p.Find("NameText").GetComponent<TextMesh>().text);
		Assert.Equal("Win as many games as\npossible!", p.Find("DescriptionText").GetComponent<TextMesh>().text);
		Assert.Equal("Wins to date: 16", p.Find("CurrentScore").GetComponent<TextMesh>().text);
		Assert.Equal("Gold at 30 wins", p.Find("NextLevelRequirement").GetComponent<TextMesh>().text);
		Assert.Same(helper.levelSilver, p.Find("TrophyLevelBG/TrophyLevel").GetComponent<MeshFilter>().mesh);
		AchievementIcon winner = Live(GUIScreens.AchievementsMenu).transform.Find("MBWINNER").GetComponent<AchievementIcon>();
		AchievementIcon hunger = Live(GUIScreens.AchievementsMenu).transform.Find("MBHUNGER").GetComponent<AchievementIcon>();
		Assert.Same(winner.enabledMesh, winner.GetComponent<MeshFilter>().mesh);
		Assert.Same(hunger.disabledMesh, hunger.GetComponent<MeshFilter>().mesh);

		Live(GUIScreens.AchievementsMenu).GetComponent<ScrollListController>().ScrollUp();
		EngineHost.RunFor(1f);
		Assert.Equal("Hunger Strike", p.Find("NameText").GetComponent<TextMesh>().text);
		Assert.Equal("Bronze at 1 wins", p.Find("NextLevelRequirement").GetComponent<TextMesh>().text);
	}
}
