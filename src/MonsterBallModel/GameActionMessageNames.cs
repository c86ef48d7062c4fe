namespace MonsterBallModel
{
	/// <summary>
	/// Game over message ids sent on "GameActionMessages".
	/// </summary>
	public static class GameActionMessageNames
	{
		public const int FinishMessage = MessageBrockerSystem.Message.Type.GameFinished;
		public const int WonMessage = MessageBrockerSystem.Message.Type.GameWon;
		public const int LostMessage = MessageBrockerSystem.Message.Type.GameLost;
		public const int DrawMessage = MessageBrockerSystem.Message.Type.GameDraw;
	}
}
