// Stand-in for UnityEngine.TextureWrapMode (Unity 3): how a texture wraps.
namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Repeat = 0, Clamp = 1
	}
}
