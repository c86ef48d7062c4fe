namespace MonsterBallModel
{
	/// <summary>
	/// Extra message ids the model sends on "GameActionMessages".
	/// </summary>
	public enum ActionMessageTypes
	{
		EXTRAINFO_TURNFINISHED = MessageBrockerSystem.Message.Type.TurnStarted
	}
}
