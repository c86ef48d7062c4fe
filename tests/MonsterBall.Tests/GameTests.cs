using System;
using System.Collections;
using System.IO;
using System.Threading;
using MonsterBallModel;
using NetworkedCombatEngine;
using UnityEngine;
using Xunit;

// Games played through GameController and BallsGameView on the engine stand-in, with the objects a scene would hold.
public class GameTests : IDisposable
{
	private readonly string dir = Path.Combine(Path.GetTempPath(), "mb-game-" + Guid.NewGuid());
	private readonly string oldDir = Directory.GetCurrentDirectory();
	private GameController controller;
	private BallsGameView view;
	private Camera camera;

	public GameTests()
	{
		Directory.CreateDirectory(dir);
		Directory.SetCurrentDirectory(dir);
		EngineHost.Reset();
		EngineHost.PrefsPath = Path.Combine(dir, "prefs.txt");
		EngineHost.FrameTime = 0.02f;
		EngineHost.RethrowExceptions = true;
		EngineHost.LogWriter = TextWriter.Null;
		GameController.Mode = PlayerMode.AI;
		LevelManager.Instance.ActiveIndex = -1;
		MonsterBallInit.Difficulty = AIDifficulty.Easy;
		GameOverScreen.firstPlayer = null;
		GUIController.DestroyInstance();
		BuildScene();
	}

	public void Dispose()
	{
		EngineHost.RethrowExceptions = false;
		EngineHost.Reset();
		GUIController.DestroyInstance();
		GameController.Mode = PlayerMode.AI;
		Combat.LogReplay = false;
		EngineHost.LogWriter = Console.Out;
		// the game menus of this test's scenes leave the achievements' queue
		MessageBrockerSystem.MessageBroker.Instance.RemoveAllSubscribers("AchievementReachedMessages");
		Directory.SetCurrentDirectory(oldDir);
		Directory.Delete(dir, true);
	}

	// ---- the scene ----

	private static GameObject Prefab(string name, params Type[] components)
	{
		GameObject prefab = EngineHost.CreatePrefab(name);
		foreach (Type t in components)
		{
			prefab.AddComponent(t);
		}
		return prefab;
	}

	private static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		foreach (Type t in components)
		{
			child.AddComponent(t);
		}
		return child;
	}

	private GameObject BallPrefab(string name)
	{
		GameObject ball = Prefab(name, typeof(SphereCollider), typeof(Animation), typeof(BallView));
		Animation anim = ball.animation;
		foreach (string clip in new string[] { "takeoff", "fly", "land", "eat_takeoff", "eat_fly", "eat_fly_failed", "eat_land", "eat_land_failed", "merge_takeoff", "merge_fly", "merge_land", "eat_attacker", "idle" })
		{
			AnimationClip c = new AnimationClip();
			c.length = 0.3f;
			anim.AddClip(c, clip);
		}
		BallView bv = ball.GetComponent(typeof(BallView)) as BallView;
		bv.explosion = Prefab("explosion");
		bv.fight = Prefab("fight");
		bv.sickness = Prefab("sickness", typeof(SicknessFX));
		return ball;
	}

	private void BuildScene()
	{
		GameObject common = new GameObject("Common");
		common.AddComponent(typeof(UnityEvents));
		common.AddComponent(typeof(AudioSource));
		common.AddComponent(typeof(Sounds));
		common.AddComponent(typeof(AlignManager));

		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		camera = cam.AddComponent(typeof(Camera)) as Camera;
		camera.orthographic = true;
		camera.orthographicSize = 30f;
		cam.transform.position = new Vector3(20f, 100f, -16f);
		cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		cam.AddComponent(typeof(CameraManager));
		cam.AddComponent(typeof(CameraControl));

		new GameObject("Terrain").AddComponent(typeof(Terrain));
		new GameObject("TileContainer");

		GameObject tile = Prefab("tile", typeof(GridTile), typeof(GridTileDescriptor), typeof(GridTileTextureRenderer));
		GridTileDescriptor descriptor = tile.GetComponent(typeof(GridTileDescriptor)) as GridTileDescriptor;
		descriptor.points = new Vector3[] { new Vector3(1, 0, 0), new Vector3(0.5f, 0, 0.866f), new Vector3(-0.5f, 0, 0.866f), new Vector3(-1, 0, 0), new Vector3(-0.5f, 0, -0.866f), new Vector3(0.5f, 0, -0.866f) };
		GridTile gridTile = tile.GetComponent(typeof(GridTile)) as GridTile;
		gridTile.tileDescriptor = descriptor;
		gridTile.states = new GridTileState[] { Child(tile, "normal", typeof(GridTileState)).GetComponent(typeof(GridTileState)) as GridTileState };
		(tile.GetComponent(typeof(GridTileTextureRenderer)) as GridTileTextureRenderer).tilePrefab = Prefab("tileMesh");

		GameObject gridObject = new GameObject("grid");
		Grid grid = gridObject.AddComponent(typeof(Grid)) as Grid;
		grid.tilePrefab = tile;
		grid.scale = 3f;
		gridObject.AddComponent(typeof(HexGridLayout));
		GridView gridView = gridObject.AddComponent(typeof(GridView)) as GridView;
		gridView.typePrefabs = new GameObject[12];
		for (int i = 1; i < gridView.typePrefabs.Length; i++)
		{
			gridView.typePrefabs[i] = Prefab("tileType" + i);
		}
		GameObject tank = gridView.typePrefabs[(int)TileType.Bazooka];
		tank.AddComponent(typeof(Animation));
		BazookaView bazooka = tank.AddComponent(typeof(BazookaView)) as BazookaView;
		bazooka.fire = Child(tank, "fire").transform;
		bazooka.misslePrefab = Prefab("missile", typeof(Missile));

		GameObject menu = new GameObject("GameMenu");
		GameObject turns = Child(menu, "turns");
		TurnDisplay turnDisplay = turns.AddComponent(typeof(TurnDisplay)) as TurnDisplay;
		turnDisplay.redTurn = Child(turns, "redTurn", typeof(Renderer));
		turnDisplay.greenTurn = Child(turns, "greenTurn", typeof(Renderer));
		turnDisplay.redName = Child(turns, "redName", typeof(Renderer));
		turnDisplay.greenName = Child(turns, "greenName", typeof(Renderer));
		GameObject text = Prefab("yourTurn", typeof(Renderer), typeof(TextMesh));
		text.renderer.sharedMaterial = new Material();
		FloatingText floating = text.AddComponent(typeof(FloatingText)) as FloatingText;
		floating.textMesh = text.GetComponent(typeof(TextMesh)) as TextMesh;
		GameMenu gameMenu = menu.AddComponent(typeof(GameMenu)) as GameMenu;
		gameMenu.turnDisplay = turnDisplay;
		gameMenu.yourTurnTextPrefab = text;
		gameMenu.gameTextPosition = menu.transform;
		gameMenu.waiting = Child(menu, "waiting");
		gameMenu.player1Name = Child(menu, "player1", typeof(TextMesh)).GetComponent(typeof(TextMesh)) as TextMesh;
		gameMenu.player2Name = Child(menu, "player2", typeof(TextMesh)).GetComponent(typeof(TextMesh)) as TextMesh;
		gameMenu.tutorialHeader = Child(menu, "header", typeof(TextMesh)).GetComponent(typeof(TextMesh)) as TextMesh;
		gameMenu.tutorialText = Child(menu, "text", typeof(TextMesh)).GetComponent(typeof(TextMesh)) as TextMesh;
		new GameObject("Tutorial").AddComponent(typeof(TutorialManager));

		GameObject game = new GameObject("Game");
		view = game.AddComponent(typeof(BallsGameView)) as BallsGameView;
		view.greenBallPrefab = BallPrefab("greenBall");
		view.redBallPrefab = BallPrefab("redBall");
		view.whiteBallPrefab = BallPrefab("whiteBall");
		controller = game.AddComponent(typeof(GameController)) as GameController;
		EngineHost.Step();
	}

	// ---- playing ----

	private MBModel Model
	{
		get { return Combat.Model as MBModel; }
	}

	private static Player Current
	{
		get { return Combat.TurnController.GetCurrentPlayer(); }
	}

	// steps frames (giving the computer's thread time) until the condition holds, the game time lasting at most seconds
	private static bool RunUntil(Func<bool> condition, float seconds)
	{
		for (int i = 0; i * EngineHost.FrameTime < seconds; i++)
		{
			if (condition())
			{
				return true;
			}
			EngineHost.Step();
			if (i % 50 == 0)
			{
				Thread.Sleep(1);
			}
		}
		return condition();
	}

	// waits until the view, with every animation over, shows that it is the human's turn
	private void WaitForPlayer()
	{
		Renderer green = GameObject.Find("greenTurn").renderer;
		Renderer red = GameObject.Find("redTurn").renderer;
		Assert.True(RunUntil(() => (Current == GameController.RealPlayer && green.enabled && !red.enabled) || Combat.State != CombatState.Game, 300f), "the computer did not answer");
		EngineHost.Step();
	}

	private void Click(Vector3 world)
	{
		Transform t = camera.transform;
		Vector3 d = world - t.position;
		float x = Vector3.Dot(d, t.right) / (camera.orthographicSize * camera.aspect);
		float y = Vector3.Dot(d, t.up) / camera.orthographicSize;
		EngineHost.SetMousePosition((x + 1f) / 2f * Screen.width, (y + 1f) / 2f * Screen.height);
		EngineHost.PressMouseButton(0);
		EngineHost.Step();
		EngineHost.ReleaseMouseButton(0);
		EngineHost.Step();
	}

	private void ClickTile(int tileId)
	{
		Grid grid = GameObject.Find("grid").GetComponent(typeof(Grid)) as Grid;
		Click(grid.GetTile(tileId).GetWorldCenter());
	}

	private string Board()
	{
		string board = "";
		foreach (MonsterBallUnit unit in Model.Units)
		{
			board += unit.Id + ":" + unit.TileId + ":" + unit.Life + ":" + unit.Mode + " ";
		}
		return board + Combat.TurnController.Turn;
	}

	// every live ball is shown on its tile by a BallView of its unit
	private void AssertBoardShown()
	{
		Grid grid = GameObject.Find("grid").GetComponent(typeof(Grid)) as Grid;
		foreach (MonsterBallUnit unit in Model.GetAlifeUnits())
		{
			GameObject shown = grid.GetTile(unit.TileId).GetPosedObject();
			Assert.True(shown != null, "no ball on tile " + unit.TileId);
			Assert.Equal(unit.Id, (shown.GetComponent(typeof(BallView)) as BallView).Unit.Id);
		}
	}

	// a ball of the player's with a free tile next to it
	private MonsterBallUnit PlayerBall()
	{
		foreach (MonsterBallUnit unit in Model.GetAlifeUnitsForPlayer(GameController.RealPlayer))
		{
			if (unit.TileId != -1 && FreeNeighbour(unit) != null)
			{
				return unit;
			}
		}
		return null;
	}

	private TileModel FreeNeighbour(MonsterBallUnit unit)
	{
		foreach (MBTileModel tile in Model.Grid.GetTile(unit.TileId).GetNeighbours())
		{
			if (tile.IsEmpty() && tile.Type == TileType.Normal)
			{
				return tile;
			}
		}
		return null;
	}

	private void StartGame()
	{
		controller.StartGame();
		WaitForPlayer();
	}

	// ---- tests ----

	[Fact]
	public void GameAgainstTheComputerEndsOnTheGameOverScreen()
	{
		StartGame();
		Assert.Equal(8, Model.Grid.M);
		AssertBoardShown();

		MonsterBallUnit ball = PlayerBall();
		TileModel target = FreeNeighbour(ball);
		ClickTile(ball.TileId);
		ClickTile(target.Id);
		Assert.Equal(target.Id, ball.TileId);
		Assert.Equal(GameController.AIPlayer, Current);

		WaitForPlayer();
		Assert.Equal(GameController.RealPlayer, Current);

		// from now on the player passes; the computer plays until the game is over
		for (int turn = 0; turn < 200 && Combat.State == CombatState.Game; turn++)
		{
			GameObject.Find("Game").SendMessage("NextTurn", false);
			WaitForPlayer();
		}
		Assert.NotEqual(CombatState.Game, Combat.State);
		Assert.True(RunUntil(() => GameOverScreen.firstPlayer != null, 60f), "no game-over screen");
		Assert.Equal("green", GameOverScreen.firstPlayer.Tag);
		Assert.Equal("red", GameOverScreen.secondPlayer.Tag);
		Assert.Equal(Combat.State == CombatState.Draw, GameOverScreen.draw);
		Assert.Equal("Random", GameOverScreen.levelName);
		if (!GameOverScreen.draw)
		{
			Assert.Equal("red", GameOverScreen.winPlayer.Tag);
		}
		AssertBoardShown();
	}

	[Fact]
	public void SplitAndCatapultTilesArePlayedOnTheBoard()
	{
		StartGame();
		int balls = Model.GetAlifeUnitsForPlayer(GameController.RealPlayer).Count;
		// the random board has a split tile at (2,3) and the green catapult at (2,0); green starts on row 0
		ClickTile(Model.Grid.GetTile(0, 3).Id);
		ClickTile(Model.Grid.GetTile(2, 3).Id);
		Assert.Equal(balls + 1, Model.GetAlifeUnitsForPlayer(GameController.RealPlayer).Count);
		WaitForPlayer();
		AssertBoardShown();

		MonsterBallUnit ball = Model.GetUnit(Model.Grid.GetTile(0, 0).UnitId);
		ClickTile(Model.Grid.GetTile(0, 0).Id);
		ClickTile(Model.Grid.GetTile(2, 0).Id);
		Assert.NotEqual(Model.Grid.GetTile(2, 0).Id, ball.TileId);
		WaitForPlayer();
		AssertBoardShown();
	}

	[Fact]
	public void ClickOnTheSelectedBallsOwnTileIsRefused()
	{
		StartGame();
		MonsterBallUnit ball = PlayerBall();
		string before = Board();
		ClickTile(ball.TileId);
		ClickTile(ball.TileId);
		Assert.Equal(before, Board());
		Assert.Equal(GameController.RealPlayer, Current);

		// the ball is no longer selected: a click on a free tile selects nothing and moves nothing
		ClickTile(FreeNeighbour(ball).Id);
		Assert.Equal(before, Board());
	}

	[Fact]
	public void IllegalMoveIsRefusedWithNoBoardChange()
	{
		StartGame();
		MonsterBallUnit ball = PlayerBall();
		TileModel far = null;
		foreach (MBTileModel tile in Model.Grid.Tiles)
		{
			if (tile.IsEmpty() && tile.Distance(Model.Grid.GetTile(ball.TileId)) > 4)
			{
				far = tile;
			}
		}
		string before = Board();
		ClickTile(ball.TileId);
		ClickTile(far.Id);
		EngineHost.RunFor(3f);
		Assert.Equal(before, Board());
		Assert.Equal(GameController.RealPlayer, Current);
	}

	[Fact]
	public void InterruptedGameResumesOnTheSameBoardAndTurn()
	{
		StartGame();
		MonsterBallUnit ball = PlayerBall();
		ClickTile(ball.TileId);
		ClickTile(FreeNeighbour(ball).Id);
		WaitForPlayer();
		string board = Board();
		// the game is saved on a thread at each turn change
		for (int i = 0; i < 50; i++)
		{
			Thread.Sleep(10);
			EngineHost.Step();
		}

		GameController.PhoneCall();
		Assert.Equal(1, PlayerPrefs.GetInt("phoneCalled", 0));

		// the next start: GUIInstantiator reads the last slot, GameMenu starts the game
		GameObject.Find("Game").SendMessage("EndGame");
		EngineHost.Step();
		System.Xml.XmlDocument saved = new System.Xml.XmlDocument();
		saved.LoadXml(PlayerPrefs.GetString("saveSlot1", ""));
		GameController.SavedGameDoc = saved;
		GameController.Mode = PlayerMode.Hotseat;
		controller.StartGame();
		EngineHost.Step();

		Assert.True(GameController.gameLoaded);
		Assert.Equal(PlayerMode.AI, GameController.Mode);
		Assert.Equal(board, Board());
		Assert.Equal(0, PlayerPrefs.GetInt("phoneCalled", 1));
		AssertBoardShown();
	}

	[Fact]
	public void ReplayPlaysBackTheLoggedGame()
	{
		StartGame();
		Combat.LogReplay = true;
		Combat.LogStart();
		MonsterBallUnit ball = PlayerBall();
		int start = ball.TileId;
		TileModel target = FreeNeighbour(ball);
		ClickTile(ball.TileId);
		ClickTile(target.Id);
		GameObject.Find("Game").SendMessage("EndGame");
		EngineHost.Step();
		Assert.True(File.Exists("replay.xml"));

		GameController.Mode = PlayerMode.Replay;
		controller.StartGame();
		EngineHost.Step();
		Grid grid = GameObject.Find("grid").GetComponent(typeof(Grid)) as Grid;
		// the logged move is played back: the ball leaves its start tile and lands on the target
		Transform shown = grid.GetTile(target.Id).GetPosedObject().transform;
		Assert.True((shown.position - grid.GetTile(start).GetObjectPosition()).magnitude < 0.01f);
		EngineHost.RunFor(10f);
		Assert.Equal(target.Id, Model.GetUnit(ball.Id).TileId);
		Assert.True((shown.position - grid.GetTile(target.Id).GetObjectPosition()).magnitude < 0.01f);
		AssertBoardShown();
	}
}
