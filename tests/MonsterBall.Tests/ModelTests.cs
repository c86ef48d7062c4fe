using System;
using System.Collections;
using ActiveModel;
using MessageBrockerSystem;
using MonsterBallModel;
using NetworkedCombatEngine;
using NetworkedCombatEngine.Common;
using Xunit;

// A model shaped like the game's: [ModelField]/[Submodel]/[ModelArray] fields that are protected (also inherited)
// or private (on the class itself, as in MBModel and the events).
public class SamplePiece : BaseModel
{
	[ModelField] protected int id;
	[ModelField] protected string name = "";
	public SamplePiece() {}
	public SamplePiece(int id, string name) { this.id = id; this.name = name; }
	public int Id { get { return id; } }
	public string Name { get { return name; } set { name = value; } }
}

public class SampleKing : SamplePiece
{
	[ModelField] private bool crowned;
	public SampleKing() {}
	public SampleKing(int id) : base(id, "king") { crowned = true; }
	public bool Crowned { get { return crowned; } }
}

public class SampleBoard : BaseModel
{
	[ModelField] private int size;
	[ModelField] protected double weight;
	[Submodel] private SamplePiece king;
	[Submodel] protected SamplePiece spare;
	[ModelArray] protected ArrayList pieces = new ArrayList();
	public SampleBoard() {}
	public SampleBoard(int size) { this.size = size; }
	public int Size { get { return size; } set { size = value; } }
	public double Weight { get { return weight; } set { weight = value; } }
	public SamplePiece King { get { return king; } set { king = value; } }
	public SamplePiece Spare { get { return spare; } }
	public ArrayList Pieces { get { return pieces; } set { pieces = value; } }
}

// a type that is no model, named in a received root
public class SampleNotAModel
{
	public static int Made;
	public SampleNotAModel() { Made++; }
}

public class ModelTests : IDisposable
{
	class SampleResolver : ITypeResolver
	{
		public Type ResolveType(string typeName) { return typeof(ModelTests).Assembly.GetType(typeName); }
	}

	class Subscriber : IMessageSubscriber
	{
		public ArrayList Got = new ArrayList();
		public void OnMessage(Message msg) { Got.Add(msg); }
	}

	readonly SampleResolver resolver = new SampleResolver();

	public ModelTests()
	{
		BaseModel.TypeResolver = new MonsterBallModel.TypeResolver();
		BaseModel.ExtraTypeResolvers.Add(resolver);
	}

	public void Dispose()
	{
		BaseModel.ExtraTypeResolvers.Remove(resolver);
	}

	static SampleBoard Board()
	{
		SampleBoard board = new SampleBoard(8);
		board.Weight = 2.5;
		board.King = new SampleKing(7);
		board.Pieces.Add(new SamplePiece(1, "a & <b> \"c\""));
		board.Pieces.Add(null);
		board.Pieces.Add(new SampleKing(3));
		return board;
	}

	// ---- BaseModel: XML round trip -------------------------------------------------

	[Fact]
	public void GameModelKeepsBoardAndBallsThroughXml()
	{
		MBModel model = new MBModel();
		model.Game = MonsterBallGame.BaseCapturing;
		model.Grid = new GridModel();
		model.Grid.Init(3, 4, typeof(MBTileModel));
		(model.Grid.GetTile(1, 2) as MBTileModel).Type = TileType.Catapult;
		model.Grid.GetTile(1, 2).Tag = "red";
		Player green = new Player(1, "You", "green", 2);
		MonsterBallUnit ball = model.AddUnit(green, 2, 5);
		ball.Mode = MonsterBallUnitMode.Fortress;
		ball.MakeSick(3);
		model.Grid.GetTile(2, 3).PoseUnit(ball);

		MBModel copy = BaseModel.CreateFromXml(model.GetXml(true)) as MBModel;
		copy.Grid.SetLinks();

		Assert.Equal(MonsterBallGame.BaseCapturing, copy.Game);
		Assert.Equal(3, copy.Grid.M);
		Assert.Equal(4, copy.Grid.N);
		Assert.Equal(12, copy.Grid.Count);
		MBTileModel tile = copy.Grid.GetTile(1, 2) as MBTileModel;
		Assert.Equal(TileType.Catapult, tile.Type);
		Assert.Equal("red", tile.Tag);
		MonsterBallUnit loaded = copy.GetUnit(ball.Id);
		Assert.Equal(5, loaded.Life);
		Assert.Equal(MonsterBallUnitMode.Fortress, loaded.Mode);
		Assert.Equal(3, loaded.SicknessCounter);
		Assert.Equal(green.Id, loaded.OwnerId);
		Assert.Equal(ball.Id, copy.Grid.GetTile(2, 3).UnitId);
		Assert.Equal(copy.Grid.GetTile(2, 3).Id, loaded.TileId);
		Assert.Equal(6, copy.Grid.GetTile(1, 1).GetNeighbours().Count);
	}

	[Fact]
	public void TrackingWritesOnlyChangedFieldsAndSynchronizeAppliesThem()
	{
		SampleBoard board = Board();
		SampleBoard other = BaseModel.CreateFromXml(board.GetXml(true)) as SampleBoard;
		board.StartTracking();
		board.Size = 10;
		board.EndTracking();

		string updates = board.GetUpdates(false);

		Assert.Contains("name=\"size\" value=\"10\"", updates);
		Assert.DoesNotContain("weight", updates);
		other.Synchronize("<root type=\"SampleBoard\">" + updates + "</root>");
		Assert.Equal(10, other.Size);
		Assert.Equal(2.5, other.Weight);
	}

	[Fact]
	public void FieldsSubmodelsAndArraysThatBecomeNullAreSent()
	{
		SampleBoard board = Board();
		SampleBoard other = BaseModel.CreateFromXml(board.GetXml(true)) as SampleBoard;
		board.StartTracking();
		(board.Pieces[0] as SamplePiece).Name = null;
		board.King = null;
		board.EndTracking();
		other.Synchronize("<root type=\"SampleBoard\">" + board.GetUpdates(false) + "</root>");
		Assert.Null(other.King);
		Assert.Equal("", (other.Pieces[0] as SamplePiece).Name);

		board.Pieces = null;
		board.EndTracking();
		other.Synchronize("<root type=\"SampleBoard\">" + board.GetUpdates(false) + "</root>");
		Assert.Null(other.Pieces);
	}

	[Fact]
	public void ARootNamingNoModelTypeMakesNothing()
	{
		Assert.Null(BaseModel.CreateFromXml("<root type=\"SampleNotAModel\"></root>"));
		Assert.Equal(0, SampleNotAModel.Made);
	}

	// ---- MessageBroker ---------------------------------------------------------------

	[Fact]
	public void BrokerDeliversByQueueAndTypeOnlyWhileEnabled()
	{
		MessageBroker broker = new MessageBroker();
		broker.CreateQueue("GameActionMessages");
		broker.CreateQueue("Other");
		Subscriber kills = new Subscriber();
		broker.AddSubscriber("GameActionMessages", kills, new ArrayList { Message.Type.Kill });

		broker.SendMessage("GameActionMessages", new Message(null, Message.Type.Kill, 1));
		broker.Enabled = true;
		broker.SendMessage("GameActionMessages", new Message(null, Message.Type.Kill, 2));
		broker.SendMessage("GameActionMessages", new Message(null, Message.Type.GameWon, 3));
		broker.SendMessage("Other", new Message(null, Message.Type.Kill, 4));
		broker.Enabled = false;
		broker.SendMessage("GameActionMessages", new Message(null, Message.Type.Kill, 5));

		Message got = Assert.Single(kills.Got) as Message;
		Assert.Equal(2, got.MessageObject);
	}

	[Fact]
	public void ForceSendDeliversWhileDisabled()
	{
		MessageBroker broker = new MessageBroker();
		broker.CreateQueue("q");
		Subscriber sub = new Subscriber();
		broker.AddSubscriber("q", sub, new ArrayList { 0, 10 });

		broker.ForceSendMessage("q", new Message(this, 10, null));

		Assert.Same(this, (Assert.Single(sub.Got) as Message).Sender);
	}

	[Fact]
	public void RemoveSubscriberStopsOnlyThatSubscriber()
	{
		MessageBroker broker = new MessageBroker();
		broker.Enabled = true;
		broker.CreateQueue("q");
		Subscriber gone = new Subscriber();
		Subscriber kept = new Subscriber();
		broker.AddSubscriber("q", gone, new ArrayList { 6, 7 });
		broker.AddSubscriber("q", kept, new ArrayList { 7 });

		broker.RemoveSubscriber("q", gone);
		broker.SendMessage("q", new Message(null, 6, null));
		broker.SendMessage("q", new Message(null, 7, null));

		Assert.Empty(gone.Got);
		Assert.Single(kept.Got);
	}

	[Fact]
	public void SubscribingToAMissingQueueIsIgnored()
	{
		MessageBroker broker = new MessageBroker();
		broker.Enabled = true;
		Subscriber sub = new Subscriber();
		broker.AddSubscriber("later", sub, new ArrayList { 6 });
		broker.CreateQueue("later");

		broker.SendMessage("later", new Message(null, 6, null));

		Assert.Empty(sub.Got);
	}
}
