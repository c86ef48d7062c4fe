// Stand-in for UnityEngine.WrapMode (Unity 3): how an animation ends.
namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8
	}
}
