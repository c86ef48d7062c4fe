// Stand-in for UnityEngine.AudioClip (Unity 3): a sound handle (no samples).
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
