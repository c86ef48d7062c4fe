using System;
using System.Collections;
using System.IO;
using System.Reflection;
using AchievementsSystem;
using MessageBrockerSystem;
using MonsterBallModel;
using NetworkedCombatEngine;
using UnityEngine;
using Xunit;

// Games against the computer (the broker enabled, as GameController.BeforeStart does for PlayerMode.AI), played
// through Combat.ActionResolver; the achievements keep their progress in a PlayerPrefs file of this test.
public class AchievementTests : IDisposable, IMessageSubscriber
{
	readonly string prefs = Path.Combine(Path.GetTempPath(), "mb-achievements-" + Guid.NewGuid().ToString("N") + ".txt");
	readonly Hashtable queues = typeof(MessageBroker).GetField("queues", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MessageBroker.Instance) as Hashtable;
	readonly Hashtable otherQueues;
	readonly ArrayList reached = new ArrayList();
	AchievementRepository repository;

	public AchievementTests()
	{
		// the achievements of other tests stay out of these games
		otherQueues = queues.Clone() as Hashtable;
		EngineHost.PrefsPath = prefs;
		Load();
	}

	public void Dispose()
	{
		MessageBroker.Instance.Enabled = false;
		MonsterBallInit.Difficulty = AIDifficulty.Medium;
		queues.Clear();
		foreach (DictionaryEntry e in otherQueues)
		{
			queues[e.Key] = e.Value;
		}
		EngineHost.PrefsPath = null;
		File.Delete(prefs);
	}

	public void OnMessage(Message msg)
	{
		reached.Add((msg.Sender as Achievement).Code + ":" + (msg.Sender as Achievement).LevelReached);
	}

	// builds the achievements from the PlayerPrefs file, as on a start of the game
	void Load()
	{
		queues.Remove("GameActionMessages");
		queues.Remove("AchievementReachedMessages");
		EngineHost.PrefsPath = prefs;
		repository = new AchievementRepository();
		repository.Init(new PlayerPrefsTracker());
		ArrayList types = new ArrayList();
		types.Add((int)AchievementMessage.AchievementReached);
		MessageBroker.Instance.AddSubscriber("AchievementReachedMessages", this, types);
	}

	Achievement.Level Level(string code)
	{
		return repository.GetAchievement(code).LevelReached;
	}

	[Fact]
	public void KillsOfEachKindReachTheirLevelsAndKeepThemAfterARestart()
	{
		PlayerPrefs.SetInt("killtracker_kills", 7);
		PlayerPrefs.SetInt("deathorglorytracker_kills", 5);
		PlayerPrefs.SetInt("bazookakilltracker_kills", 7);
		Load();
		AIBoard board = new AIBoard(1, 12, "6:Bazooka", "g0:5 r1:3 r2:2 g3:3 r4:9 g5:2 g8:1 r9:6 r11:4", true);

		board.TurnOf(board.Green);
		board.Attack(0, 1);             // eats: Destroyer 8
		board.TurnOf(board.Green);
		board.Attack(1, 2);             // eats again
		board.TurnOf(board.Green);
		board.Attack(3, 4);             // feeds the bigger ball till it ruptures: Death or Glory 6
		board.TurnOf(board.Green);
		board.Move(5, 6);               // takes the bazooka
		board.TurnOf(board.Green);
		Combat.ActionResolver.PerformAction(new BazookaAction(board.Ball(6), board.Ball(11)));
		Assert.Same(board.Red, board.Current);
		board.Attack(9, 8);             // the computer eats a green ball: a streak of 4 kills ends

		Assert.Equal(new string[] { "MBDESTROYER:Bronze", "MBDEATHGLORY:Bronze", "MBROCKETEER:Bronze", "MBKILLSPREE:Bronze" }, reached.ToArray(typeof(string)));
		Assert.Equal(10, PlayerPrefs.GetInt("killtracker_kills", -1));

		Load();
		Assert.Equal(Achievement.Level.Bronze, Level("MBDESTROYER"));
		Assert.Equal("Number of kills: 10", repository.GetAchievement("MBDESTROYER").GetCurrentScore());
		Assert.Equal("Silver at 24", repository.GetAchievement("MBDESTROYER").GetNextLevelRequirement());
		Assert.Equal(Achievement.Level.Bronze, Level("MBDEATHGLORY"));
		Assert.Equal(Achievement.Level.Bronze, Level("MBROCKETEER"));
		Assert.Equal(Achievement.Level.Bronze, Level("MBKILLSPREE"));
		Assert.Equal(Achievement.Level.NotReached, Level("MBWINNER"));
	}

	[Fact]
	public void WinsCountByBallsLeftTurnsDifficultyAndWhatWasUsed()
	{
		PlayerPrefs.SetInt("wintracker_wins", 4);
		Load();

		// game 1, hard: three own turns, then a ball fed to the last red one ruptures it; 6 green balls left
		MonsterBallInit.Difficulty = AIDifficulty.Hard;
		AIBoard board = new AIBoard(1, 12, "", "g0:1 g1:1 g2:1 g3:1 g4:1 g5:1 g7:2 r8:10", true);
		board.TurnOf(board.Green);
		board.Move(5, 6);
		board.TurnOf(board.Green);
		board.Move(6, 5);
		board.TurnOf(board.Green);
		board.Attack(7, 8);
		Assert.True(board.Green.Won);
		Assert.Equal(Achievement.Level.Bronze, Level("MBWINNER"));
		Assert.Equal(Achievement.Level.Gold, Level("MBFASTWINNER"));
		Assert.Equal(Achievement.Level.NotReached, Level("MBCLOSECALL"));
		Assert.Equal(Achievement.Level.Bronze, Level("MBDOMINATOR"));
		Assert.Equal(Achievement.Level.Gold, Level("MBFIRSTBLOOD"));
		Assert.Equal(Achievement.Level.Bronze, Level("MBHUNGER"));
		Assert.Equal(Achievement.Level.Bronze, Level("MBTECHPHOBIA"));

		// game 2, easy: won on the first turn by eating, onto a fortress tile; one ball left
		MonsterBallInit.Difficulty = AIDifficulty.Easy;
		board = new AIBoard(1, 4, "1:Fortress", "g0:5 r1:3", true);
		board.TurnOf(board.Green);
		board.Attack(0, 1);
		Assert.Equal(Achievement.Level.Platinum, Level("MBFASTWINNER"));
		Assert.Equal(Achievement.Level.Platinum, Level("MBCLOSECALL"));
		Assert.Equal(1, PlayerPrefs.GetInt("winwithouteattracker_wins", -1));
		Assert.Equal(1, PlayerPrefs.GetInt("techphobiatracker_wins", -1));

		// game 3, medium: a new game forgets the eating and the tile of the last one
		MonsterBallInit.Difficulty = AIDifficulty.Medium;
		board = new AIBoard(1, 4, "", "g0:2 r1:10 g3:1", true);
		board.TurnOf(board.Green);
		board.Attack(0, 1);
		Assert.Equal(2, PlayerPrefs.GetInt("winwithouteattracker_wins", -1));
		Assert.Equal(2, PlayerPrefs.GetInt("techphobiatracker_wins", -1));
		Assert.Equal(Achievement.Level.Platinum, Level("MBFIRSTBLOOD"));
		Assert.Equal("Wins to date: 7", repository.GetAchievement("MBWINNER").GetCurrentScore());
		Assert.Equal(6, PlayerPrefs.GetInt("winwithmostballslefttracker_mostnumballs", -1));
	}

	[Fact]
	public void AKillStreakCutByANewGameIsKept()
	{
		AIBoard board = new AIBoard(1, 12, "", "g0:2 r1:1 r2:1 r3:1 r4:1 r11:1", true);
		for (int i = 0; i < 4; i++)
		{
			board.TurnOf(board.Green);
			board.Attack(i, i + 1);
		}
		new AIBoard(1, 4, "", "g0:5 r1:3", true);

		Assert.Equal(4, PlayerPrefs.GetInt("killstreaktracker_longestkillstreak", -1));
		Assert.Equal(Achievement.Level.Bronze, Level("MBKILLSPREE"));
	}

	[Fact]
	public void InfectingEnemyBallsCountsInfectingOwnDoesNot()
	{
		PlayerPrefs.SetInt("infectiontracker_infections", 3);
		Load();
		// the green ball takes the sickness tile between its own ball (0) and a red one (2)
		AIBoard board = new AIBoard(2, 4, "1:Sickness", "g0:5 r2:5 g4:5 r7:5", true);
		board.TurnOf(board.Green);
		board.Move(4, 1);

		Assert.True(board.Ball(0).IsSick());
		Assert.True(board.Ball(2).IsSick());
		Assert.Equal(4, PlayerPrefs.GetInt("infectiontracker_infections", -1));
		Assert.Equal(new string[] { "MBPLAGUE:Bronze" }, reached.ToArray(typeof(string)));
	}

	[Fact]
	public void NothingCountsWhenTheBrokerIsOffOutsideGamesAgainstTheComputer()
	{
		AIBoard board = new AIBoard(1, 4, "", "g0:5 r1:3", false);
		board.TurnOf(board.Green);
		board.Attack(0, 1);

		Assert.True(board.Green.Won);
		Assert.Equal(0, PlayerPrefs.GetInt("killtracker_kills", -1));
		Assert.Equal(0, PlayerPrefs.GetInt("wintracker_wins", -1));
		Assert.Empty(reached);
	}

	[Fact]
	public void TwoKillsByTheClonesOfOneBallMakeACloneWar()
	{
		// the clone tile (5) splits the green ball onto the red balls left (4) and right (6) of it
		AIBoard board = new AIBoard(3, 4, "5:Clone", "g1:4 r4:1 r6:1 r11:9", true);
		board.TurnOf(board.Green);
		board.Move(1, 5);

		Assert.Equal(board.Green.Id, board.Ball(4).OwnerId);
		Assert.Equal(board.Green.Id, board.Ball(6).OwnerId);
		Assert.Equal(Achievement.Level.Bronze, Level("MBCLONEWARS"));
		Assert.Equal(2, PlayerPrefs.GetInt("killtracker_kills", -1));
	}

	[Fact]
	public void OnlineWinsReachTheirLevelsFromTheOnlineWinMessage()
	{
		MessageBroker.Instance.Enabled = true;
		for (int i = 0; i < 4; i++)
		{
			MessageBroker.Instance.SendMessage("GameActionMessages", new Message(null, Message.Type.GameWonOnline, null));
		}

		Assert.Equal(new string[] { "MBONLINEMASTER:Bronze" }, reached.ToArray(typeof(string)));
		Assert.Equal("Online wins to date: 4", repository.GetAchievement("MBONLINEMASTER").GetCurrentScore());
	}
}
