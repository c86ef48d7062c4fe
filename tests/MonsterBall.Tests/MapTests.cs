using System;
using System.Collections;
using System.IO;
using System.Xml;
using MonsterBallModel;
using NetworkedCombatEngine;
using SmartFoxClientAPI;
using UnityEngine;
using Xunit;

// Maps: the built-in levels played, map select and delete, download from the map server stand-in, ratings.
public class MapTests : IDisposable
{
	private readonly string dir = Path.Combine(Path.GetTempPath(), "mb-maps-" + Guid.NewGuid());
	private readonly string serverDir;

	public MapTests()
	{
		serverDir = Path.Combine(dir, "server");
		Directory.CreateDirectory(serverDir);
		EngineHost.Reset();
		GUIController.DestroyInstance();
		EngineHost.PrefsPath = Path.Combine(dir, "prefs.txt");
		EngineHost.RethrowExceptions = true;
		EngineHost.LogWriter = TextWriter.Null;
		MapServer.MapsDir = serverDir;
		NewStart();
	}

	public void Dispose()
	{
		EngineHost.RethrowExceptions = false;
		EngineHost.Reset();
		EngineHost.LogWriter = Console.Out;
		MapServer.MapsDir = null;
		NewStart();
		Directory.Delete(dir, true);
	}

	// the program starts again: LevelManager and the connection are made anew (PlayerPrefs stay)
	private static void NewStart()
	{
		foreach (Type t in new Type[] { typeof(LevelManager), typeof(NetworkManager) })
		{
			t.GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		}
		NetworkManager.Connection = null;
		MapIconGenerator.FlushCache();
	}

	private static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject child = new GameObject(name);
		foreach (Type t in components)
		{
			child.AddComponent(t);
		}
		child.transform.parent = parent.transform;
		return child;
	}

	private static T Get<T>(GameObject o) where T : Component
	{
		return o.GetComponent(typeof(T)) as T;
	}

	private static string MapXml(string name)
	{
		return new MapStorage().Maps[name] as string;
	}

	// a server map made from a built-in one under another name, date and rating
	private void ServerMap(string from, string name, long date, int rating)
	{
		string xml = MapXml(from);
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xml);
		XmlElement data = doc.SelectSingleNode("//level/data") as XmlElement;
		data.SetAttribute("name", name);
		data.SetAttribute("date", date.ToString());
		data.SetAttribute("rating", rating.ToString());
		doc.Save(Path.Combine(serverDir, name + ".xml"));
	}

	// a level icon prefab as the list screens instantiate it
	private static GameObject IconPrefab()
	{
		GameObject prefab = EngineHost.CreatePrefab("levelIcon");
		LevelIcon icon = prefab.AddComponent(typeof(LevelIcon)) as LevelIcon;
		icon.icon = Child(prefab, "icon", typeof(Renderer));
		icon.icon.renderer.sharedMaterial = new Material();
		icon.nameText = Get<TextMesh>(Child(prefab, "name", typeof(TextMesh)));
		icon.descriptionText = Get<TextMesh>(Child(prefab, "description", typeof(TextMesh)));
		icon.levelBackground = Get<Renderer>(Child(prefab, "background", typeof(Renderer)));
		icon.content = Child(prefab, "content").transform;
		icon.deleteButton = Child(prefab, "delete", typeof(DeleteButton));
		icon.levelType = Get<MeshFilter>(Child(prefab, "type", typeof(MeshFilter)));
		icon.annihilationIcon = new Mesh();
		icon.captureBaseIcon = new Mesh();
		GameObject rating = new GameObject("rating");
		for (int i = 1; i <= 5; i++)
		{
			Child(rating, "star" + i, typeof(MeshFilter));
		}
		icon.rating = rating.AddComponent(typeof(RatingDisplay)) as RatingDisplay;
		rating.transform.parent = prefab.transform;
		icon.rating.filledStar = new Mesh();
		icon.rating.emptyStar = new Mesh();
		return prefab;
	}

	private static ScrollListController ListScreen(GameObject screen)
	{
		FadeMaterials fade = screen.AddComponent(typeof(FadeMaterials)) as FadeMaterials;
		fade.materialsToFade = new Material[0];
		ScrollListController list = screen.AddComponent(typeof(ScrollListController)) as ScrollListController;
		list.centerPosition = Child(screen, "center").transform;
		return list;
	}

	private static MapSelectScreen MapSelect()
	{
		GameObject screen = new GameObject("MapSelectMenu");
		ScrollListController list = ListScreen(screen);
		MapSelectScreen select = screen.AddComponent(typeof(MapSelectScreen)) as MapSelectScreen;
		select.controller = list;
		select.levelObjectsContainer = Child(screen, "levels");
		select.levelObjectPrefab = IconPrefab();
		select.topPosition = Child(screen, "top").transform;
		select.bottomPosition = Child(screen, "bottom").transform;
		screen.SendMessage("BeforeLoad", GUIScreens.MainMenu);
		return select;
	}

	private static DownloadMapsScreen Download()
	{
		GameObject screen = new GameObject("DownloadMapsMenu");
		ScrollListController list = ListScreen(screen);
		GameObject top = Child(screen, "top");
		GameObject bottom = Child(screen, "bottom");
		DownloadMapsScreen download = screen.AddComponent(typeof(DownloadMapsScreen)) as DownloadMapsScreen;
		download.controller = list;
		download.scrollListUI = screen.AddComponent(typeof(ScrollListUI)) as ScrollListUI;
		download.levelObjectsContainer = Child(screen, "levels");
		download.levelObjectPrefab = IconPrefab();
		(download.levelObjectPrefab.GetComponent(typeof(LevelIcon)) as LevelIcon).isServerObject = true;
		download.topPosition = top.transform;
		download.bottomPosition = bottom.transform;
		download.downloadButton = Child(screen, "download", typeof(Renderer));
		download.infoText = Get<TextMesh>(Child(screen, "info", typeof(TextMesh)));
		download.loadingIndicator = Child(screen, "loading");
		download.sortName = Get<MeshFilter>(Child(screen, "sortName", typeof(MeshFilter)));
		download.sortDate = Get<MeshFilter>(Child(screen, "sortDate", typeof(MeshFilter)));
		download.sortRating = Get<MeshFilter>(Child(screen, "sortRating", typeof(MeshFilter)));
		download.okButton = Child(screen, "ok", typeof(Renderer));
		download.popupPanel = Child(screen, "popup", typeof(Renderer));
		download.popupText = Child(screen, "popupText", typeof(Renderer));
		screen.SendMessage("AfterLoad", GUIScreens.MainMenu);
		return download;
	}

	private static string[] Listed(ScrollListController list)
	{
		string[] names = new string[list.objects.Length];
		for (int i = 0; i < names.Length; i++)
		{
			names[i] = Get<LevelIcon>(list.objects[i]).nameText.text;
		}
		return names;
	}

	// the game object of the scene, as the game screen starts it (against the computer)
	private static GameController GameScene()
	{
		new GameObject("Common").AddComponent(typeof(UnityEvents));
		new GameObject("Tutorial").AddComponent(typeof(TutorialManager));
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent(typeof(Camera));
		camera.AddComponent(typeof(CameraManager));
		GameController.Mode = PlayerMode.AI;
		return new GameObject("Game").AddComponent(typeof(GameController)) as GameController;
	}

	// the board, balls and mode of the game are those of the level's XML
	private static void AssertBoardOf(string xml, MBModel model)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xml);
		XmlNode grid = doc.SelectSingleNode("//level/grid");
		Assert.Equal(Convert.ToInt32(grid.Attributes["m"].Value), model.Grid.M);
		Assert.Equal(Convert.ToInt32(grid.Attributes["n"].Value), model.Grid.N);
		foreach (XmlNode t in grid.ChildNodes)
		{
			Assert.Equal(Convert.ToInt32(t.Attributes["tp"].Value), (int)(model.Grid.GetTile(Convert.ToInt32(t.Attributes["id"].Value)) as MBTileModel).Type);
		}
		ArrayList balls = new ArrayList();
		foreach (XmlNode b in doc.SelectNodes("//level/balls/b"))
		{
			balls.Add(b.Attributes["t"].Value + (b.Attributes["p"].Value == "1" ? "green" : "red"));
		}
		ArrayList units = new ArrayList();
		foreach (MonsterBallUnit unit in model.GetAlifeUnits())
		{
			units.Add(unit.TileId + Combat.PlayerManager.GetPlayerById(unit.OwnerId).Tag);
		}
		balls.Sort();
		units.Sort();
		Assert.Equal(balls, units);
		Assert.Equal(Convert.ToInt32(doc.SelectSingleNode("//level/data").Attributes["mode"].Value), (int)model.Game);
	}

	[Fact]
	public void EachBuiltInMapIsPlayedAndPlayNextGoesToTheNextMap()
	{
		Assert.Equal(new string[] { "H.E.X", "Rupture", "Split" }, new string[] { LevelManager.Instance.GetDescription(0).Name, LevelManager.Instance.GetDescription(1).Name, LevelManager.Instance.GetDescription(2).Name });
		LevelManager.Instance.ActiveIndex = 0;
		GameController game = GameScene();
		GameObject next = new GameObject("playNext");
		(next.AddComponent(typeof(ReplayButton)) as ReplayButton).next = true;
		foreach (string name in new string[] { "H.E.X", "Rupture", "Split" })
		{
			game.StartGame();
			AssertBoardOf(MapXml(name), Combat.Model as MBModel);
			next.SendMessage("ButtonClicked");
		}
		Assert.Equal(0, LevelManager.Instance.ActiveIndex);
	}

	[Fact]
	public void MapSelectListsTheLevelsWithTheirIconsAndTheActiveLevelFollows()
	{
		MapSelectScreen select = MapSelect();
		ScrollListController list = select.controller;
		Assert.Equal(new string[] { "H.E.X", "Rupture", "Split" }, Listed(list));
		Texture2D icon = Get<LevelIcon>(list.objects[1]).icon.renderer.material.mainTexture as Texture2D;
		Assert.Same(MapIconGenerator.GenerateIconForMapFromXML("Rupture", MapXml("Rupture")), icon);
		Assert.Equal(0, LevelManager.Instance.ActiveIndex);

		list.ScrollToIndex(2);
		EngineHost.RunFor(3f);
		Assert.Equal(2, select.GetCurrentIndex());
		Assert.Equal(2, LevelManager.Instance.ActiveIndex);
		Assert.Equal("Split", Get<LevelIcon>(list.objects[2]).nameText.text);
	}

	[Fact]
	public void MapIsDeletedAfterTheConfirmScreenAndStaysDeleted()
	{
		MapSelectScreen select = MapSelect();
		Get<LevelIcon>(select.controller.objects[1]).deleteButton.SendMessage("ButtonClicked");
		Assert.Equal("Rupture", DeleteMapMenu.LevelName);
		Assert.Equal(3, LevelManager.Instance.Levels.Count);

		new GameObject("yes").AddComponent(typeof(DeleteYesButton)).SendMessage("GoToScreenClicked");
		select.SendMessage("BeforeLoad", GUIScreens.DeleteMapMenu);
		Assert.Equal(new string[] { "H.E.X", "Split" }, Listed(select.controller));
		NewStart();
		Assert.False(LevelManager.Instance.HasLevel("Rupture"));
		Assert.Equal(2, LevelManager.Instance.Levels.Count);
	}

	[Fact]
	public void DownloadListsTheServersNewMapsSortedAndADownloadedMapIsPlayableAndKept()
	{
		File.WriteAllText(Path.Combine(serverDir, "hex.xml"), MapXml("H.E.X"));
		ServerMap("Split", "Bravo", 1200000000000, 5);
		ServerMap("H.E.X", "Alpha", 1300000000000, 2);
		ServerMap("Rupture", "Charlie", 1250000000000, 3);
		DownloadMapsScreen download = Download();
		ScrollListController list = download.controller;
		download.SendMessage("SortBy", "name");
		Assert.Equal(new string[] { "Alpha", "Bravo", "Charlie" }, Listed(list));
		download.SendMessage("SortBy", "rating");
		Assert.Equal(new string[] { "Bravo", "Charlie", "Alpha" }, Listed(list));
		download.SendMessage("SortBy", "date");
		Assert.Equal(new string[] { "Alpha", "Charlie", "Bravo" }, Listed(list));
		download.SendMessage("SortBy", "name");
		Assert.Equal("", download.infoText.text);

		list.SendMessage("InitScrollList", 2);
		download.DownloadButtonClicked();
		Assert.True(LevelManager.Instance.HasLevel("Charlie"));
		download.SendMessage("AfterLoad", GUIScreens.MainMenu);
		Assert.Equal(new string[] { "Alpha", "Bravo" }, Listed(list));

		NewStart();
		Assert.Equal(4, LevelManager.Instance.Levels.Count);
		LevelManager.Instance.ActiveIndex = 3;
		GameScene().StartGame();
		AssertBoardOf(MapXml("Rupture"), Combat.Model as MBModel);
		Assert.Equal("Charlie", LevelManager.Instance.GetDescription(3).Name);
	}

	[Fact]
	public void DownloadShowsNoLevelsLeftWhenTheServerHoldsOnlyMapsHeldHere()
	{
		File.WriteAllText(Path.Combine(serverDir, "split.xml"), MapXml("Split"));
		Assert.Equal("No levels left", Download().infoText.text);
	}

	[Fact]
	public void UnreachableServerShowsConnectionError()
	{
		MapServer.MapsDir = Path.Combine(dir, "missing");
		Assert.Equal("Connection error", Download().infoText.text);
	}

	// the rating panel of the game over screen
	private static MapRatingVotePanel RatingPanel()
	{
		GameObject panel = new GameObject("rating");
		for (int i = 1; i <= 5; i++)
		{
			Child(panel, "star" + i, typeof(MeshFilter));
		}
		RatingDisplay display = panel.AddComponent(typeof(RatingDisplay)) as RatingDisplay;
		display.filledStar = new Mesh();
		display.emptyStar = new Mesh();
		MapRatingVotePanel vote = panel.AddComponent(typeof(MapRatingVotePanel)) as MapRatingVotePanel;
		vote.voteButton = Child(panel, "vote");
		vote.ratingText = Get<TextMesh>(Child(panel, "text", typeof(TextMesh)));
		panel.SendMessage("Init");
		return vote;
	}

	private static int FilledStars(MapRatingVotePanel panel)
	{
		RatingDisplay display = Get<RatingDisplay>(panel.gameObject);
		int filled = 0;
		for (int i = 1; i <= 5; i++)
		{
			filled += Get<MeshFilter>(panel.transform.Find("star" + i).gameObject).mesh == display.filledStar ? 1 : 0;
		}
		return filled;
	}

	[Fact]
	public void MapRatedAfterAGameShowsYourVoteNextTimeAndRateMapOnlyWhileNotVoted()
	{
		LevelManager.Instance.ActiveIndex = 1;
		MapRatingVotePanel panel = RatingPanel();
		Assert.Equal("Rate map", panel.ratingText.text);
		Assert.True(panel.voteButton.active);
		Assert.Equal(3, FilledStars(panel));

		panel.SendMessage("SetCurrentRating", panel.transform.Find("star4").gameObject);
		panel.SendMessage("RateMap");
		Assert.Equal("Thank you for the rating.", panel.ratingText.text);
		Assert.False(panel.voteButton.active);
		EngineHost.RunFor(2f);
		Assert.Equal("Your map rating.", panel.ratingText.text);

		NewStart();
		LevelManager.Instance.ActiveIndex = 1;
		panel = RatingPanel();
		Assert.Equal("Your map rating.", panel.ratingText.text);
		Assert.False(panel.voteButton.active);
		Assert.Equal(4, FilledStars(panel));

		LevelManager.Instance.ActiveIndex = 2;
		Assert.Equal("Rate map", RatingPanel().ratingText.text);
	}

	[Fact]
	public void IconTilesAreHexagons()
	{
		// H.E.X tile 4 is a plain tile: drawn at (27, 52), 7x7 pixels, the corners masked black
		Texture2D icon = MapIconGenerator.GenerateIconForMapFromXML("H.E.X", MapXml("H.E.X"));
		for (int y = 0; y < 7; y++)
		{
			for (int x = 0; x < 7; x++)
			{
				bool corner = (y == 0 || y == 6) && x != 3 || (y == 1 || y == 5) && (x < 2 || x > 4);
				Assert.True(corner == (icon.GetPixel(27 + x, 52 + y).r == 0f), "pixel " + x + "," + y);
			}
		}
	}
}
