// Stand-in for UnityEngine.AnimationClip (Unity 3): a named length of time (no curves); the host sets its length.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
	}
}
