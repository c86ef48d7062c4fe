using System;
using System.Collections;
using System.Xml;
using ActiveModel;
using AchievementsSystem;
using MessageBrockerSystem;
using MonsterBallModel;
using NetworkedCombatEngine;
using Xunit;

// The combat engine and the model, driven the way GameController drives them: InitCombat, StartTheGame with
// MonsterBallInit in BeforeStart, then PerformAction for each click.
public class EngineTests : IDisposable, IMessageSubscriber
{
	MBModel model;
	ArrayList results;
	int resultCount;
	ArrayList messages = new ArrayList();

	public EngineTests()
	{
		MonsterBallInit.whiteBallProbability = 0;
		MonsterBallInit.secretTileProbability = 0;
		MessageBroker.Instance.CreateQueue("GameActionMessages");
		MessageBroker.Instance.RemoveAllSubscribers("GameActionMessages");
		MessageBroker.Instance.AddSubscriber("GameActionMessages", this, new ArrayList { Message.Type.Kill, Message.Type.SpecialTileActivated, Message.Type.Infection });
		MessageBroker.Instance.Enabled = true;
	}

	public void Dispose()
	{
		MessageBroker.Instance.RemoveSubscriber("GameActionMessages", this);
		MessageBroker.Instance.Enabled = false;
		MonsterBallInit.whiteBallProbability = 0.2;
		MonsterBallInit.secretTileProbability = 0.1;
		MonsterBallInit.maxSecrets = 6;
		Combat.Reset();
	}

	public void OnMessage(Message msg) { messages.Add(msg); }

	object Sent(int type)
	{
		foreach (Message m in messages)
			if (m.MessageType == type)
				return m.MessageObject;
		return null;
	}

	// GameController.ResetGame, then InitCombat and InitSingleGame, in that order
	void StartGame(XmlDocument level)
	{
		Combat.Reset();
		Combat.CombatType = CombatTypes.Single;
		Combat.State = CombatState.Challenge;
		BaseModel.TypeResolver = new MonsterBallModel.TypeResolver();
		BaseModel.ExtraTypeResolvers.Add(new NCETypeResolver());
		model = new MBModel();
		Combat.Model = model;
		Combat.ActionResolver = new ActionResolver();
		Combat.ActionResolver.ActionResult += delegate(IAction action, ArrayList r) { results = r; resultCount++; };
		Combat.PlayerManager = new PlayerManager(2);
		Combat.TurnController = new TurnController(Combat.PlayerManager.Players, model.Units);
		Combat.PlayerManager.BeforeStart += delegate()
		{
			MonsterBallInit.Init(new object[] { level, "You", "Computer" });
			model = Combat.Model as MBModel;
			MonsterBallFinish.Model = model;
		};
		Combat.Init();
		Combat.ActionResolver.CheckGameOver += MonsterBallFinish.Check;
		Combat.PlayerManager.StartTheGame();
	}

	// a random game with an emptied board, on which each test puts its own balls and tiles
	void EmptyBoard()
	{
		StartGame(null);
		foreach (MBTileModel t in model.Grid.Tiles)
		{
			t.UnitId = -1;
			t.Type = TileType.Normal;
		}
		model.Units.Clear();
		model.UnitsHash.Clear();
	}

	Player Me { get { return Combat.PlayerManager.Players[0] as Player; } }
	Player Enemy { get { return Combat.PlayerManager.Players[1] as Player; } }
	Player Current { get { return Combat.TurnController.GetCurrentPlayer(); } }
	MBTileModel Tile(int i, int j) { return model.Grid.GetTile(i, j) as MBTileModel; }

	MonsterBallUnit Ball(Player owner, int i, int j, int life)
	{
		MonsterBallUnit u = model.AddUnit(owner, MonsterBallInit.maxUnitAP, life);
		Tile(i, j).PoseUnit(u);
		return u;
	}

	void Go() { Combat.TurnController.Start(); }

	// GameController.UnitAction
	ArrayList Act(MonsterBallUnit unit, int i, int j)
	{
		TileModel tile = Tile(i, j);
		IAction action;
		if (tile.IsEmpty())
			action = new MoveAction(unit, tile);
		else if (unit.Mode == MonsterBallUnitMode.Bazooka)
			action = new BazookaAction(unit, model.GetUnit(tile.UnitId));
		else
			action = new AttackAction(unit, model.GetUnit(tile.UnitId));
		return Perform(action);
	}

	ArrayList Perform(IAction action)
	{
		results = null;
		Combat.ActionResolver.PerformAction(action);
		return results;
	}

	ArrayList Pass(Player p) { return Perform(new NextTurnAction(p)); }

	static T One<T>(ArrayList r) { T found = default(T); int n = 0; foreach (object o in r) if (o is T) { found = (T)o; n++; } Assert.Equal(1, n); return found; }
	static bool Has<T>(ArrayList r) { return CountOf<T>(r) > 0; }
	static int CountOf<T>(ArrayList r) { int n = 0; foreach (object o in r) if (o is T) n++; return n; }
	static int Id(TileModel t) { return t.Id; }

	// ---- setting up ------------------------------------------------------------------

	[Fact]
	public void RandomBoardIsSetUpByTheCode()
	{
		StartGame(null);

		Assert.Equal(2, Combat.PlayerManager.Players.Count);
		Assert.Equal("You", Combat.PlayerManager.GetPlayerByTag("green").Name);
		Assert.Equal("Computer", Combat.PlayerManager.GetPlayerByTag("red").Name);
		Assert.Equal(CombatState.Game, Combat.State);
		Assert.Equal(2, Current.AP);
		Assert.Equal(64, model.Grid.Count);
		Assert.Equal(16, model.Units.Count);
		Player green = Combat.PlayerManager.GetPlayerByTag("green");
		for (int j = 0; j < 8; j++)
		{
			Assert.Equal(green.Id, model.GetUnit(Tile(0, j).UnitId).OwnerId);
			Assert.NotEqual(green.Id, model.GetUnit(Tile(7, j).UnitId).OwnerId);
			Assert.Equal("red", Tile(7, j).Tag);
		}
		Assert.Equal(TileType.Split, Tile(2, 3).Type);
		Assert.Equal(TileType.Explode, Tile(3, 3).Type);
		Assert.Equal(TileType.Normal, Tile(0, 0).Type);
		Assert.Same(model, MonsterBallFinish.Model);
	}

	[Fact]
	public void MapBoardIsSetUpFromItsXml()
	{
		XmlDocument level = new XmlDocument();
		level.LoadXml(new MapStorage().Maps["Split"] as string);

		StartGame(level);

		Assert.Equal(8, model.Grid.M);
		Assert.Equal(4, model.Grid.N);
		Assert.Equal(0.5, MonsterBallInit.whiteBallProbability);
		foreach (XmlNode t in level.SelectNodes("//grid/t"))
			Assert.Equal(Convert.ToInt32(t.Attributes["tp"].Value), (int)(model.Grid.GetTile(Convert.ToInt32(t.Attributes["id"].Value)) as MBTileModel).Type);
		XmlNodeList balls = level.SelectNodes("//balls/b");
		Assert.Equal(balls.Count, model.Units.Count);
		foreach (XmlNode b in balls)
		{
			TileModel tile = model.Grid.GetTile(Convert.ToInt32(b.Attributes["t"].Value));
			Assert.Equal(b.Attributes["p"].Value == "1" ? "green" : "red", model.GetUnit(tile.UnitId).Owner.Tag);
		}
	}

	// ---- moves and turns -------------------------------------------------------------

	[Fact]
	public void BallMovesAroundAnObstacleAndTheTurnPasses()
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 0, 0, 3);
		Ball(Enemy, 7, 7, 3);
		Tile(0, 1).Type = TileType.Obstacle;
		Go();
		resultCount = 0;

		ArrayList r = Act(ball, 1, 1);

		MoveOKEvent move = One<MoveOKEvent>(r);
		Assert.Equal(Id(Tile(1, 0)), (move.MovePoints[0] as MovePoint).TileId);
		Assert.Equal(Id(Tile(1, 1)), (move.MovePoints[1] as MovePoint).TileId);
		Assert.Equal(Id(Tile(1, 1)), ball.TileId);
		Assert.True(Tile(0, 0).IsEmpty());
		NextTurnEvent next = Assert.IsType<NextTurnEvent>(r[r.Count - 1]);
		Assert.Equal(Me.Id, next.OldPlayerId);
		Assert.Same(Enemy, Current);
		Assert.Equal(1, resultCount);
	}

	[Theory]
	[InlineData(0, 3)]  // three steps with two AP
	[InlineData(1, 1)]  // walled in by an obstacle and a ball
	public void MoveOutOfReachIsRefusedAndChangesNothing(int i, int j)
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 0, 0, 3);
		Ball(Me, 0, 1, 3);
		Ball(Enemy, 7, 7, 3);
		Tile(1, 0).Type = TileType.Obstacle;
		Go();

		ArrayList r = Act(ball, i, j);

		One<MoveIllegalEvent>(r);
		Assert.Equal(Id(Tile(0, 0)), ball.TileId);
		Assert.True(Tile(i, j).IsEmpty());
		Assert.Same(Me, Current);
		Assert.Equal(2, Me.AP);
	}

	[Fact]
	public void ActionsOutOfTurnAreIgnored()
	{
		EmptyBoard();
		Ball(Me, 0, 0, 3);
		MonsterBallUnit enemy = Ball(Enemy, 7, 7, 3);
		Go();

		Assert.Null(Act(enemy, 7, 6));
		Assert.Null(Pass(Enemy));
		Assert.Equal(Id(Tile(7, 7)), enemy.TileId);
		Assert.Same(Me, Current);
	}

	[Fact]
	public void NextTurnActionPassesTheTurnForced()
	{
		EmptyBoard();
		Ball(Me, 0, 0, 3);
		Ball(Enemy, 7, 7, 3);
		Go();

		NextTurnEvent next = Assert.IsType<NextTurnEvent>(Assert.Single(Pass(Me)));

		Assert.True(next.Forced);
		Assert.Same(Enemy, next.NewPlayer);
		Assert.Same(Enemy, Current);
		Assert.Equal(2, Enemy.AP);
	}

	[Fact]
	public void WithTurnsByBallTheNextPlayerStartsWithItsFirstLivingBall()
	{
		EmptyBoard();
		Combat.TurnController.UsePlayerAP = false;
		Ball(Me, 0, 0, 3);
		MonsterBallUnit dead = Ball(Enemy, 7, 7, 3);
		MonsterBallUnit alive = Ball(Enemy, 5, 5, 3);
		Tile(7, 7).RemoveUnit(dead);
		dead.KillUnit();
		Go();

		Pass(Me);
		Act(alive, 5, 4);

		Assert.Equal(Id(Tile(5, 4)), alive.TileId);
	}

	// ---- attacks ----------------------------------------------------------------------

	[Theory]
	[InlineData(5, 3, AttackResult.Ok, 8, false)]    // bigger eats smaller
	[InlineData(7, 5, AttackResult.Ok, 0, false)]    // 12 overgrows by more than 1: the eater ruptures
	[InlineData(3, 5, AttackResult.Fail, 0, true)]   // smaller attacker dies, defender grows to 8
	[InlineData(4, 4, AttackResult.Draw, 0, false)]  // equal lives kill both
	public void AttacksResolveByLife(int life, int enemyLife, AttackResult result, int lifeAfter, bool defenderLives)
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 0, 0, life);
		MonsterBallUnit enemy = Ball(Enemy, 0, 2, enemyLife);
		Ball(Me, 7, 0, 2);
		Ball(Enemy, 7, 7, 2);
		Go();

		ArrayList r = Act(ball, 0, 2);

		Assert.Equal(result, One<AttackEvent>(r).Result);
		Assert.Equal(lifeAfter, ball.Life);
		Assert.Equal(defenderLives, !enemy.IsDead());
		Assert.Equal(lifeAfter > 0, Tile(0, 2).UnitId == ball.Id);
		Assert.Equal(life + enemyLife - 10 > AttackAction.MaxOvergrow, Has<UnitRuptureEvent>(r));
		Assert.Same(Enemy, Current);
		if (result == AttackResult.Ok && lifeAfter > 0)
			Assert.Equal(KillType.EatSmallerBall, Sent(Message.Type.Kill));
	}

	[Theory]
	[InlineData(3, 4, 1)]
	[InlineData(6, 7, 2)]  // 13: overgrows, so the merged ball splits in two of 6
	public void OwnBallsMergeAndSplitWhenOvergrown(int life, int otherLife, int ballsAfter)
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 0, 0, life);
		MonsterBallUnit other = Ball(Me, 0, 1, otherLife);
		Ball(Enemy, 7, 7, 2);
		Go();

		ArrayList r = Act(ball, 0, 1);

		Assert.Equal(AttackResult.Merge, One<AttackEvent>(r).Result);
		Assert.True(ball.IsDead());
		ArrayList mine = model.GetAlifeUnitsForPlayer(Me);
		Assert.Equal(ballsAfter, mine.Count);
		foreach (MonsterBallUnit u in mine)
			Assert.Equal((life + otherLife) / ballsAfter, u.Life);
		Assert.Equal(ballsAfter == 2, Has<UnitSplittedEvent>(r));
	}

	[Fact]
	public void BazookaTileArmsTheBallAndItKillsAtRange()
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 0, 0, 3);
		MonsterBallUnit enemy = Ball(Enemy, 7, 7, 9);
		Ball(Enemy, 7, 0, 2);
		Tile(0, 1).Type = TileType.Bazooka;
		Go();

		Assert.Equal(TileType.Bazooka, One<OnTileEvent>(Act(ball, 0, 1)).Type);
		Assert.Equal(MonsterBallUnitMode.Bazooka, ball.Mode);
		Pass(Enemy);
		ArrayList r = Act(ball, 7, 7);

		One<BazookaEvent>(r);
		Assert.True(enemy.IsDead());
		Assert.True(Tile(7, 7).IsEmpty());
		Assert.Equal(MonsterBallUnitMode.Normal, ball.Mode);
		Assert.Equal(TileType.Normal, Tile(0, 1).Type);
		Assert.Equal(KillType.Bazooka, Sent(Message.Type.Kill));
	}

	// ---- special tiles ----------------------------------------------------------------

	[Theory]
	[InlineData(TileType.Split, 6, 3, TileType.Split)]
	[InlineData(TileType.Clone, 4, 4, TileType.Normal)]
	public void SplitAndCloneTilesMakeTwoBalls(TileType type, int life, int eachLife, TileType tileAfter)
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 3, 2, life);
		Ball(Enemy, 7, 7, 2);
		Tile(3, 3).Type = type;
		Go();

		ArrayList r = Act(ball, 3, 3);

		Assert.Equal(type == TileType.Clone, One<UnitSplittedEvent>(r).Clone);
		ArrayList mine = model.GetAlifeUnitsForPlayer(Me);
		Assert.Equal(2, mine.Count);
		foreach (MonsterBallUnit u in mine)
		{
			Assert.Equal(eachLife, u.Life);
			Assert.NotEqual(Id(Tile(3, 3)), u.TileId);
			Assert.Equal(1, Tile(3, 3).Distance(model.Grid.GetTile(u.TileId)));
		}
		Assert.Equal(tileAfter, Tile(3, 3).Type);
	}

	[Fact]
	public void SplitOnAFullBoardLeavesTheSecondBallOnTheSplitTile()
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 3, 2, 6);
		Tile(7, 7).Type = TileType.Fortress;
		Ball(Enemy, 7, 7, 2).Mode = MonsterBallUnitMode.Fortress;
		Tile(3, 3).Type = TileType.Split;
		foreach (MBTileModel t in model.Grid.Tiles)
			if (t.IsEmpty() && t != Tile(3, 3))
				Ball(Me, t.IPos, t.JPos, 1);
		Go();

		One<UnitSplittedEvent>(Act(ball, 3, 3));

		Assert.Equal(Id(Tile(3, 2)), ball.TileId);
		Assert.Equal(3, model.GetUnit(Tile(3, 3).UnitId).Life);
	}

	[Fact]
	public void SplitTileRefusesABallOfLifeOne()
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 3, 2, 1);
		Ball(Enemy, 7, 7, 2);
		Tile(3, 3).Type = TileType.Split;
		Go();

		One<TileRefusedEvent>(Act(ball, 3, 3));
		Assert.Single(model.GetAlifeUnitsForPlayer(Me));
	}

	[Fact]
	public void CatapultFliesTheBallAtTheNearestEnemy()
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 0, 0, 5);
		MonsterBallUnit near = Ball(Enemy, 5, 5, 3);
		Ball(Enemy, 7, 7, 3);
		Tile(0, 1).Type = TileType.Catapult;
		Go();

		ArrayList r = Act(ball, 0, 1);

		Assert.Equal(Id(Tile(0, 1)), One<CatapultEvent>(r).CatapultId);
		Assert.True(near.IsDead());
		Assert.Equal(8, ball.Life);
		Assert.Equal(Id(Tile(5, 5)), ball.TileId);
	}

	[Fact]
	public void FortressMakesTheBallImmuneForTwoOfItsTurns()
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 0, 0, 2);
		MonsterBallUnit enemy = Ball(Enemy, 1, 2, 9);
		Tile(0, 1).Type = TileType.Fortress;
		Go();

		Assert.True(One<FortressTileEvent>(Act(ball, 0, 1)).Activated);
		One<AttackMissedEvent>(Act(enemy, 0, 1));
		Pass(Enemy);
		One<MoveIllegalEvent>(Act(ball, 0, 0));
		Pass(Me);
		Assert.Equal(MonsterBallUnitMode.Fortress, ball.Mode);
		ArrayList r = Pass(Enemy);

		Assert.False(One<FortressTileEvent>(r).Activated);
		Assert.Equal(MonsterBallUnitMode.Normal, ball.Mode);
		Assert.False(ball.IsDead());
	}

	[Fact]
	public void ExplodeTileKillsEveryBallWithinTwoButFortresses()
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 3, 2, 5);
		MonsterBallUnit own = Ball(Me, 4, 3, 5);
		MonsterBallUnit far = Ball(Me, 0, 0, 5);
		MonsterBallUnit enemy = Ball(Enemy, 3, 5, 5);
		MonsterBallUnit fortress = Ball(Enemy, 1, 3, 5);
		fortress.Mode = MonsterBallUnitMode.Fortress;
		MonsterBallUnit farEnemy = Ball(Enemy, 3, 6, 5);
		Tile(3, 3).Type = TileType.Explode;
		Go();

		ArrayList r = Act(ball, 3, 3);

		Assert.Equal(3, One<ExplosionTileEvent>(r).ExplodedUnits.Count);
		Assert.True(ball.IsDead() && own.IsDead() && enemy.IsDead());
		Assert.False(far.IsDead() || fortress.IsDead() || farEnemy.IsDead());
		Assert.True(Tile(3, 3).IsEmpty());
		Assert.Equal(KillType.MissileKill, Sent(Message.Type.Kill));
	}

	[Fact]
	public void ExtraTurnTileKeepsThePlayerForOneMoreTurn()
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 0, 0, 3);
		Ball(Enemy, 7, 7, 3);
		Tile(0, 1).Type = TileType.ExtraTurn;
		Go();

		ArrayList r = Act(ball, 0, 1);

		One<ExtraTurnEvent>(r);
		Assert.Equal(TileType.ExtraTurn, Sent(Message.Type.SpecialTileActivated));
		Assert.Same(Me, One<NextTurnEvent>(r).NewPlayer);
		Assert.Same(Me, Current);
		Assert.Equal(2, ball.AP);
		Act(ball, 0, 2);
		Assert.Same(Enemy, Current);
	}

	[Fact]
	public void SecretTileRevealsADemoTileAndRevertsUnlessItKeepsTheBall()
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 3, 2, 4);
		Ball(Enemy, 7, 7, 2);
		Tile(3, 3).Type = TileType.Secret;
		Go();

		ArrayList r = Act(ball, 3, 3);

		TileType revealed = One<SecretRevealEvent>(r).Type;
		Assert.True(Enum.IsDefined(typeof(DemoTileType), (int)revealed));
		if (revealed == TileType.Bazooka)
			Assert.True(Tile(3, 3).Secret);
		else
			Assert.Equal(TileType.Normal, Tile(3, 3).Type);
	}

	[Fact]
	public void SicknessMakesTheBallCoughAndInfectItsNeighbours()
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 0, 0, 4);
		MonsterBallUnit neighbour = Ball(Enemy, 0, 2, 4);
		MonsterBallUnit white = model.AddWhiteBall(3);
		Tile(1, 1).PoseUnit(white);
		Tile(0, 1).Type = TileType.Sickness;
		Go();

		ArrayList r = Act(ball, 0, 1);

		Assert.Equal(2, CountOf<SicknessEvent>(r));
		One<CoughEvent>(r);
		Assert.Equal(3, ball.Life);
		Assert.True(neighbour.IsSick());
		Assert.False(white.IsSick());
		Assert.Same(Enemy, Sent(Message.Type.Infection));
	}

	[Fact]
	public void TurnEndBringsWhiteBallsThatHopAndSecretTiles()
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 0, 0, 3);
		MonsterBallUnit enemy = Ball(Enemy, 7, 7, 3);
		Go();
		MonsterBallInit.whiteBallProbability = 1;
		MonsterBallInit.secretTileProbability = 1;
		MonsterBallInit.maxSecrets = 1;

		MonsterBallUnit white = One<BallAddedEvent>(Act(ball, 0, 1)).Unit;
		int firstTile = white.TileId;
		bool hopped = false;
		for (int k = 0; k < 10 && !hopped; k++)
			hopped = Has<CatapultEvent>(Pass(Current));

		Assert.Equal(MonsterBallUnitMode.White, white.Mode);
		Assert.True(hopped);
		Assert.NotEqual(firstTile, white.TileId);
		Assert.Single(model.GetWhiteUnits());
		int secrets = 0;
		foreach (MBTileModel t in model.Grid.Tiles)
			if (t.Type == TileType.Secret) secrets++;
		Assert.Equal(1, secrets);
	}

	// ---- game over ---------------------------------------------------------------------

	[Fact]
	public void GameEndsWhenOneSideIsLeft()
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 0, 0, 5);
		MonsterBallUnit enemy = Ball(Enemy, 0, 1, 3);
		Go();

		Act(ball, 0, 1);

		Assert.Equal(CombatState.Finished, Combat.State);
		Assert.True(Me.Won);
		Assert.True(Enemy.Lost);
		Assert.Null(Act(ball, 0, 2));
	}

	[Fact]
	public void GameIsDrawnWhenTheLastBallsKillEachOther()
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 0, 0, 4);
		Ball(Enemy, 0, 1, 4);
		Go();

		Act(ball, 0, 1);

		Assert.Equal(CombatState.Draw, Combat.State);
		Assert.False(Me.Won || Enemy.Won);
	}

	[Fact]
	public void GameIsDrawnWhenNoBallCanMove()
	{
		EmptyBoard();
		MonsterBallUnit ball = Ball(Me, 0, 0, 4);
		Ball(Enemy, 7, 7, 4);
		foreach (MBTileModel t in model.Grid.Tiles)
			if (t.Id != Id(Tile(0, 1)))
				t.Type = TileType.Obstacle;
		Go();

		Act(ball, 0, 1);

		Assert.Equal(CombatState.Draw, Combat.State);
	}

	[Fact]
	public void BallOnTheEnemyBaseWinsABaseCapturingGame()
	{
		EmptyBoard();
		model.Game = MonsterBallGame.BaseCapturing;
		Tile(0, 0).Type = TileType.Base;
		Tile(0, 0).Tag = Me.Tag;
		Tile(7, 7).Type = TileType.Base;
		Tile(7, 7).Tag = Enemy.Tag;
		MonsterBallUnit ball = Ball(Me, 7, 5, 3);
		Ball(Enemy, 0, 5, 3);
		Go();

		Assert.Same(Tile(7, 7), model.GetBase(Enemy.Tag));
		ArrayList r = Act(ball, 7, 7);

		Assert.Equal(Id(Tile(7, 7)), One<BaseCaptureEvent>(r).TileId);
		Assert.Equal(CombatState.Finished, Combat.State);
		Assert.True(Me.Won);
		Assert.True(Enemy.Lost);
	}
}
