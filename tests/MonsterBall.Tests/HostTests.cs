using System;
using System.Collections;
using System.IO;
using MonsterBallModel;
using NetworkedCombatEngine;
using UnityEngine;
using Xunit;

// The start (host/) run in-process: typed lines in, what the screen shows out.
public class HostTests : IDisposable
{
	private readonly string prefs = Path.Combine(Path.GetTempPath(), "mb-host-" + Guid.NewGuid() + ".txt");
	private readonly StringWriter output = new StringWriter();

	public HostTests()
	{
		EngineHost.Reset();
		EngineHost.PrefsPath = prefs;
		EngineHost.FrameTime = 0.02f;
	}

	public void Dispose()
	{
		EngineHost.Reset();
		GUIController.DestroyInstance();
		EngineHost.LogWriter = Console.Out;
		File.Delete(prefs);
		// the game menus of this test's scenes leave the achievements' queue
		MessageBrockerSystem.MessageBroker.Instance.RemoveAllSubscribers("AchievementReachedMessages");
	}

	private static MBModel Model
	{
		get { return Combat.Model as MBModel; }
	}

	private static Player Current
	{
		get { return Combat.TurnController.GetCurrentPlayer(); }
	}

	// a green ball and an empty tile next to it
	private static int[] AnyMove()
	{
		foreach (MonsterBallUnit unit in Model.Units)
		{
			if (unit.IsDead() || unit.Owner == null || unit.Owner.Tag != "green")
			{
				continue;
			}
			TileModel from = Model.Grid.GetTile(unit.TileId);
			foreach (MBTileModel to in from.GetNeighbours())
			{
				if (to.IsEmpty() && to.Type == TileType.Normal)
				{
					return new int[] { unit.Id, from.Id, to.Id };
				}
			}
		}
		return null;
	}

	private HostSession Started()
	{
		HostSession session = new HostSession(new StringReader(""), output, false);
		session.Start();
		return session;
	}

	[Fact]
	public void TypedMoveAndNextTurnAreAnsweredByTheComputer()
	{
		HostSession session = Started();
		Assert.Contains("[screen] ExpiredMenu", output.ToString());

		session.Execute("play ai random easy");
		Assert.Equal(GUIScreens.GameMenu, GUIController.Instance.CurrentScreen);
		Assert.Equal("green", Current.Tag);
		int turns = Combat.TurnController.TurnsCount;

		int[] move = AnyMove();
		session.Execute("click " + move[1]);
		session.Execute("click " + move[2]);
		Assert.Equal(move[2], Model.GetUnit(move[0]).TileId);
		Assert.Equal("green", Current.Tag);
		Assert.True(Combat.TurnController.TurnsCount >= turns + 2, "the computer did not play after the move");

		turns = Combat.TurnController.TurnsCount;
		session.Execute("next");
		Assert.Equal("green", Current.Tag);
		Assert.True(Combat.TurnController.TurnsCount >= turns + 2, "the computer did not play after next");
		Assert.Contains("[message] It's your turn...", output.ToString());
		Assert.Contains(HostSession.BoardText(), output.ToString());
	}

	// on a board laid at another angle, selecting a ball redraws its tile and the tiles it can go to: they keep
	// facing the same way
	[Fact]
	public void TilesRedrawnOnASelectionKeepTheirTurn()
	{
		HostSession session = Started();
		(GameObject.Find("grid").GetComponent(typeof(Grid)) as Grid).angle = 30f;
		session.Execute("play ai 0 easy");
		Transform tiles = GameObject.Find("TileContainer").transform;
		Vector3[] before = new Vector3[tiles.childCount];
		for (int i = 0; i < before.Length; i++)
		{
			before[i] = tiles.GetChild(i).eulerAngles;
		}
		session.Execute("click " + AnyMove()[1]);
		session.Execute("wait 1");
		for (int i = 0; i < before.Length; i++)
		{
			Assert.True(Vector3.Distance(before[i], tiles.GetChild(i).eulerAngles) < 0.01f, "tile " + i + " turned");
		}
	}

	// the free tile with six free neighbours nearest the board's middle, or a free neighbour of a tile
	private static TileModel Open(TileModel beside)
	{
		TileModel open = null;
		foreach (MBTileModel tile in beside == null ? Model.Grid.Tiles : beside.GetNeighbours())
		{
			int free = 0;
			foreach (MBTileModel next in tile.GetNeighbours())
			{
				if (next.IsEmpty() && next.Type == TileType.Normal)
				{
					free++;
				}
			}
			if (tile.IsEmpty() && tile.Type == TileType.Normal && (free == 6 || beside != null) && (open == null || Off(tile) < Off(open)))
			{
				open = tile;
			}
		}
		return open;
	}

	private static int Off(TileModel tile)
	{
		return Math.Abs(2 * tile.IPos - Model.Grid.M) + Math.Abs(2 * tile.JPos - Model.Grid.N);
	}

	// a ball put on a tile, in the model and the view
	private static void Put(MonsterBallUnit unit, TileModel tile)
	{
		(GameObject.Find("grid").GetComponent(typeof(Grid)) as Grid).GetTile(unit.TileId).RemoveObject();
		Model.Grid.GetTile(unit.TileId).RemoveUnit(unit);
		tile.PoseUnit(unit);
		GameObject.Find("Game").SendMessage("UpdateBalls");
	}

	// this ball at this life and every other at 1, so that the computer can neither eat nor burst it
	private static void Strongest(MonsterBallUnit ball, int life)
	{
		foreach (MonsterBallUnit unit in Model.GetAlifeUnits())
		{
			unit.Life = unit == ball ? life : 1;
		}
		GameObject.Find("Game").SendMessage("UpdateBalls");
	}

	// a ball of life 10 hides no next tile: it moves to one and attacks on another
	[Fact]
	public void BallAtFullLifeMovesAndAttacksPastItselfByClicks()
	{
		HostSession session = Started();
		session.Execute("play ai 0 easy");
		MonsterBallUnit ball = Model.GetUnit(AnyMove()[0]);
		TileModel centre = Open(null);
		Put(ball, centre);
		Strongest(ball, MonsterBallUnit.MaxLife);
		TileModel to = Open(centre);
		session.Execute("click " + centre.Id);
		session.Execute("click " + to.Id);
		Assert.Equal(to.Id, ball.TileId);

		// a red ball, of life 1 since Strongest, next to it
		MonsterBallUnit enemy = Enemy();
		Put(enemy, Open(to));
		session.Execute("click " + to.Id);
		session.Execute("click " + enemy.TileId);
		Assert.True(enemy.IsDead());
		Assert.DoesNotContain("cannot be clicked", output.ToString());
	}

	private static MonsterBallUnit Enemy()
	{
		foreach (MonsterBallUnit unit in Model.GetAlifeUnits())
		{
			if (unit.Owner != null && unit.Owner.Tag == "red" && unit.Mode == MonsterBallUnitMode.Normal)
			{
				return unit;
			}
		}
		return null;
	}

	// the red balls are gone; green passes and wins
	private static void Win(HostSession session)
	{
		foreach (MonsterBallUnit unit in Model.Units)
		{
			if (unit.Owner != null && unit.Owner.Tag == "red")
			{
				unit.Life = 0;
			}
		}
		session.Execute("next");
		Assert.Equal(GUIScreens.GameOverMenu, GUIController.Instance.CurrentScreen);
	}

	[Fact]
	public void GameOverButtonsReplayAndPlayNextAreTypedWhileTheyShow()
	{
		HostSession session = Started();
		session.Execute("press next");
		Assert.Contains("No play next button on this screen.", output.ToString());

		session.Execute("play ai 0 easy");
		Win(session);
		Assert.Equal("green", GameOverScreen.winPlayer.Tag);
		session.Execute("press replay");
		Assert.Equal(GUIScreens.GameMenu, GUIController.Instance.CurrentScreen);
		Assert.Equal(0, LevelManager.Instance.ActiveIndex);
		Assert.Equal(CombatState.Game, Combat.State);

		Win(session);
		session.Execute("press next");
		Assert.Equal(1, LevelManager.Instance.ActiveIndex);
		Assert.Equal("Rupture", LevelManager.Instance.GetDescription(1).Name);
		Assert.Equal(GUIScreens.GameMenu, GUIController.Instance.CurrentScreen);
		Assert.Equal(CombatState.Game, Combat.State);
	}

	[Fact]
	public void EndGameButtonOpensTheExitScreenThatGoesBackOrEndsTheGame()
	{
		HostSession session = Started();
		session.Execute("play ai 0 easy");
		session.Execute("press end");
		Assert.Equal(GUIScreens.ExitMenu, GUIController.Instance.CurrentScreen);
		session.Execute("press back");
		Assert.Equal(GUIScreens.GameMenu, GUIController.Instance.CurrentScreen);
		Assert.Equal(CombatState.Game, Combat.State);

		session.Execute("press end");
		session.Execute("press exit");
		Assert.Equal(GUIScreens.DemoPopupMenu, GUIController.Instance.CurrentScreen);
		Assert.Contains("Cleanup called!", output.ToString());
		Assert.NotEqual(CombatState.Game, Combat.State);
	}

	[Fact]
	public void PhoneCallThenNextStartResumesABallInATankOnARevealedSecretTile()
	{
		HostSession session = Started();
		session.Execute("play ai 0 easy");
		int[] move = AnyMove();
		Strongest(Model.GetUnit(move[0]), 6);
		// what a Secret tile that revealed a Bazooka leaves, drawn as its reveal event draws it
		MBTileModel tank = Model.Grid.GetTile(move[2]) as MBTileModel;
		tank.Type = TileType.Bazooka;
		tank.Secret = true;
		(GameObject.Find("grid").GetComponent(typeof(GridView)) as GridView).UpdateTileObjectToSpecified(tank, TileType.Bazooka);
		session.Execute("click " + move[1]);
		session.Execute("click " + move[2]);
		Assert.Equal(MonsterBallUnitMode.Bazooka, Model.GetUnit(move[0]).Mode);
		session.Execute("phone");

		EngineHost.Reset();
		session = Started();
		Assert.Contains("Loading saved game!", output.ToString());
		Assert.Contains(tank.Id + " (" + tank.IPos + "," + tank.JPos + ") Bazooka", HostSession.BoardText());
		MonsterBallUnit enemy = Enemy();
		session.Execute("click " + move[2]);
		session.Execute("click " + enemy.TileId);
		Assert.True(enemy.IsDead());
	}
}
