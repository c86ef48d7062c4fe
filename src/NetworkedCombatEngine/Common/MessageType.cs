namespace NetworkedCombatEngine.Common
{
	/// <summary>
	/// Message ids of the combat engine on the "GameActionMessages" queue.
	/// </summary>
	public static class MessageType
	{
		public const int DO_NOT_PERSIST_KILL = MessageBrockerSystem.Message.Type.Kill;
	}
}
