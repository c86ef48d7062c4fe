// Stand-in for UnityEngine.Debug (Unity 3): log lines go to EngineHost.LogWriter.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			EngineHost.WriteLog(message == null ? "Null" : message.ToString());
		}

		public static void LogError(object message)
		{
			EngineHost.WriteLog("Error: " + message);
		}
	}
}
