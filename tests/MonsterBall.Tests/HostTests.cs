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

	[Fact]
	public void PhoneCallThenNextStartResumesTheSameBoard()
	{
		HostSession session = Started();
		session.Execute("play ai random easy");
		int[] move = AnyMove();
		session.Execute("click " + move[1]);
		session.Execute("click " + move[2]);
		session.Execute("phone");
		string board = HostSession.BoardText();
		Assert.Equal(1, PlayerPrefs.GetInt("phoneCalled", 0));

		EngineHost.Reset();
		Started();
		Assert.Contains("Loading saved game!", output.ToString());
		Assert.Equal(board, HostSession.BoardText());
		Assert.Equal(0, PlayerPrefs.GetInt("phoneCalled", 0));
	}
}
