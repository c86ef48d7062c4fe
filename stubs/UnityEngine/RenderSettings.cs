// Stand-in for UnityEngine.RenderSettings (Unity 3): keeps the ambient light colour.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static Color ambientLight;
	}
}
