// Stand-in for UnityEngine.TextureFormat (Unity 3): the pixel format of a Texture2D.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3, ARGB32 = 5
	}
}
