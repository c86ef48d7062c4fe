// Stand-in for UnityEngine.Coroutine (Unity 3): a running coroutine; yielding it waits until it ends.
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		// what the coroutine waits on: null = next frame
		internal object waitFor;
		internal double resumeTime;
		internal int resumeFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}
	}
}
