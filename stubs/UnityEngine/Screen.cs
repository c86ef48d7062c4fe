// Stand-in for UnityEngine.Screen (Unity 3): the window size (default 1024x768; the host may SetResolution).
namespace UnityEngine
{
	public static class Screen
	{
		private static int w = 1024;
		private static int h = 768;

		public static int width { get { return w; } }
		public static int height { get { return h; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			w = width;
			h = height;
		}
	}
}
