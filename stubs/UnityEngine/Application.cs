// Stand-in for UnityEngine.Application (Unity 3): level loading goes through EngineHost.LevelLoader; OpenURL only
// logs (no browser); Quit sets EngineHost.QuitRequested.
namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName = "";
		public static bool runInBackground;
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;

		public static bool isEditor { get { return false; } }

		// like Unity, the level changes at the end of the frame
		public static void LoadLevel(string name)
		{
			EngineHost.QueueLevel(name);
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			EngineHost.QuitRequested = true;
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				go.Deliver("OnApplicationQuit", null);
			}
		}
	}
}
