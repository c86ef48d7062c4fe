using System;
using System.Collections;
using System.Text;
using System.Threading;
using System.Xml;
using MessageBrockerSystem;
using MonsterBallAI;
using MonsterBallModel;
using NetworkedCombatEngine;
using Xunit;

// A game started as GameController.InitCombat and BeforeStart start one, on a level written here:
// tiles "id:type:tag ...", balls "g0:5 r7:3 ..." (green or red, tile id, life).
public class AIBoard
{
	public MBModel Model;
	public Player Green;
	public Player Red;

	public AIBoard(int m, int n, string tiles, string balls, bool againstComputer)
		: this(m, n, tiles, balls, againstComputer, MonsterBallGame.Simple)
	{
	}

	public AIBoard(int m, int n, string tiles, string balls, bool againstComputer, MonsterBallGame mode)
	{
		StringBuilder xml = new StringBuilder("<level><data name=\"test\" mode=\"" + (int)mode + "\" white_ball_prob=\"0\" secret_prob=\"0\" max_secrets=\"0\"/>");
		xml.Append("<grid m=\"" + m + "\" n=\"" + n + "\">");
		foreach (string t in tiles.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] p = (t + "::").Split(':');
			xml.Append("<t id=\"" + p[0] + "\" tp=\"" + (int)Enum.Parse(typeof(TileType), p[1]) + "\" tg=\"" + p[2] + "\"/>");
		}
		xml.Append("</grid><balls>");
		string[] list = balls.Split(' ');
		foreach (string b in list)
		{
			xml.Append("<b p=\"" + (b[0] == 'g' ? 1 : 2) + "\" t=\"" + b.Substring(1).Split(':')[0] + "\"/>");
		}
		xml.Append("</balls></level>");
		XmlDocument level = new XmlDocument();
		level.LoadXml(xml.ToString());

		MessageBroker.Instance.Enabled = false;
		Combat.Reset();
		Combat.CombatType = CombatTypes.Single;
		Model = new MBModel();
		Combat.Model = Model;
		Combat.ActionResolver = new ActionResolver();
		Combat.PlayerManager = new PlayerManager(2);
		Combat.TurnController = new TurnController(Combat.PlayerManager.Players, Model.Units);
		Combat.PlayerManager.BeforeStart += delegate
		{
			MessageBroker.Instance.Enabled = againstComputer;
			MonsterBallInit.Init(new object[] { level, "You", "Computer" });
			foreach (string b in list)
			{
				string[] p = b.Substring(1).Split(':');
				Ball(int.Parse(p[0])).Life = int.Parse(p[1]);
			}
		};
		Combat.Init();
		MonsterBallFinish.Model = Model;
		Combat.ActionResolver.CheckGameOver += MonsterBallFinish.Check;
		Combat.PlayerManager.StartTheGame();
		Green = Combat.PlayerManager.GetPlayerByTag("green");
		Red = Combat.PlayerManager.GetPlayerByTag("red");
	}

	public MonsterBallUnit Ball(int tile)
	{
		return Model.GetUnit(Model.Grid.GetTile(tile).UnitId);
	}

	public Player Current
	{
		get { return Combat.TurnController.GetCurrentPlayer(); }
	}

	public void Attack(int from, int to)
	{
		Combat.ActionResolver.PerformAction(new AttackAction(Ball(from), Ball(to)));
	}

	public void Move(int from, int to)
	{
		Combat.ActionResolver.PerformAction(new MoveAction(Ball(from), Model.Grid.GetTile(to)));
	}

	// the player who is not to move passes, so that the given one moves next
	public void TurnOf(Player player)
	{
		if (Current != player)
		{
			Combat.ActionResolver.PerformAction(new NextTurnAction(Current));
		}
	}
}

public class AITests : IDisposable
{
	public void Dispose()
	{
		MonsterBallInit.Difficulty = AIDifficulty.Medium;
		MessageBroker.Instance.Enabled = false;
	}

	// the computer plays red, as GameController.InitAI sets it up
	static MBAI Computer(AIBoard board, BasePlan plan, AIDifficulty difficulty)
	{
		MonsterBallInit.Difficulty = difficulty;
		board.TurnOf(board.Red);
		return new MBAI(board.Model, board.Red, plan);
	}

	// as the game's view does on the computer's turn: decide on a worker thread, then perform on this one
	static void PlayTurn(MBAI ai)
	{
		ai.ClearDecision();
		ai.MakeDecision();
		Assert.True(ai.DecisionMakerCalled);
		DateTime limit = DateTime.Now.AddSeconds(10);
		while (!ai.DecisionReady && ai.DecisionException == null && DateTime.Now < limit)
		{
			Thread.Sleep(1);
		}
		Assert.Null(ai.DecisionException);
		Assert.True(ai.DecisionReady);
		ai.PerformDecision();
	}

	[Fact]
	public void HardComputerEatsTheBallItCanBeatOnTheDeathmatchBoard()
	{
		// red 6 can eat green 3 two steps to the right; attacking green 9 to the left kills both
		AIBoard board = new AIBoard(1, 6, "", "g0:9 g4:3 r2:6", false);
		MBAI ai = Computer(board, new MonsterBallSimplePlan(), AIDifficulty.Hard);

		PlayTurn(ai);

		Assert.Equal(board.Red.Id, board.Ball(4).OwnerId);
		Assert.Equal(9, board.Ball(4).Life);
		Assert.Same(board.Green, board.Current);
	}

	[Fact]
	public void HardComputerTakesTheEmptyEnemyBaseInTheBaseCaptureGame()
	{
		AIBoard board = new AIBoard(3, 6, "0:Base:green 17:Base:red", "g15:3 r2:4", false, MonsterBallGame.BaseCapturing);
		MBAI ai = Computer(board, new MonsterBallBaseCapturePlan(), AIDifficulty.Hard);

		PlayTurn(ai);

		Assert.Equal(board.Red.Id, board.Ball(0).OwnerId);
		Assert.Equal(CombatState.Finished, Combat.State);
		Assert.True(board.Red.Won);
	}

	[Fact]
	public void ComputerWithNothingToDoPassesTheTurn()
	{
		// the red ball is walled in: no path to anything
		AIBoard board = new AIBoard(1, 5, "1:Obstacle", "r0:5 g4:9", false);
		MBAI ai = Computer(board, new MonsterBallSimplePlan(), AIDifficulty.Hard);

		PlayTurn(ai);

		Assert.Equal(DecisionType.NextPlayer, ai.Decision.Type);
		Assert.Same(board.Green, board.Current);
		Assert.Equal(5, board.Ball(0).Life);
	}

	[Fact]
	public void EasyAndMediumSometimesTakeALowerScoringTaskHardNever()
	{
		// eating green 3 scores best; attacking green 9 (both balls die) scores lower
		AIBoard board = new AIBoard(1, 6, "", "g0:9 g4:3 r2:6", false);
		foreach (AIDifficulty difficulty in new AIDifficulty[] { AIDifficulty.Easy, AIDifficulty.Medium, AIDifficulty.Hard })
		{
			BasePlan plan = new MonsterBallSimplePlan();
			MBAI ai = Computer(board, plan, difficulty);
			Hashtable targets = new Hashtable();
			for (int i = 0; i < 40; i++)
			{
				AttackAction attack = Assert.IsType<AttackAction>(plan.MakeDecision().Action);
				Assert.Same(board.Ball(2), attack.Attacker);
				targets[attack.Defender.TileId] = true;
			}
			Assert.Equal(difficulty != AIDifficulty.Hard, targets.Contains(0));
		}
	}

	[Fact]
	public void HardComputerInATankFiresAtTheBiggerOfTwoBalls()
	{
		AIBoard board = new AIBoard(1, 8, "0:Bazooka", "r0:5 g3:2 g6:7", false);
		board.Ball(0).Mode = MonsterBallUnitMode.Bazooka;
		BasePlan plan = new MonsterBallSimplePlan();
		Computer(board, plan, AIDifficulty.Hard);
		for (int i = 0; i < 20; i++)
		{
			BazookaAction shot = Assert.IsType<BazookaAction>(plan.MakeDecision().Action);
			Assert.Same(board.Ball(6), shot.Defender);
		}
	}

	[Fact]
	public void ThreatenedBallDoesNotFleeIntoAnOwnFortressBall()
	{
		// green 4 can eat red 2; the red ball next to it is a fortress, which no ball can merge into
		AIBoard board = new AIBoard(1, 6, "", "r0:4 r1:2 g3:4", false);
		board.Ball(0).Mode = MonsterBallUnitMode.Fortress;
		MBAI ai = Computer(board, new MonsterBallSimplePlan(), AIDifficulty.Hard);

		PlayTurn(ai);

		Assert.Same(board.Green, board.Current);
	}
}
