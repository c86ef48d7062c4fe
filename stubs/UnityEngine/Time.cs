// Stand-in for UnityEngine.Time (Unity 3): the simulated clock, advanced by EngineHost.Step.
namespace UnityEngine
{
	public static class Time
	{
		internal static double now;
		internal static double realNow;
		internal static float delta;
		internal static int frames;
		private static float scale = 1f;

		public static float time { get { return (float)now; } }
		public static float deltaTime { get { return delta; } }
		public static float realtimeSinceStartup { get { return (float)realNow; } }
		public static float timeScale { get { return scale; } set { scale = value; } }

		internal static void Reset()
		{
			now = 0;
			realNow = 0;
			delta = 0f;
			frames = 0;
			scale = 1f;
		}
	}
}
