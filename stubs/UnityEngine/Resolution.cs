// Stand-in for UnityEngine.Resolution (Unity 3): a screen size.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
		public int height;
	}
}
