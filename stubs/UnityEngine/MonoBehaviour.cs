// Stand-in for UnityEngine.MonoBehaviour (Unity 3): base of the game's scripts; messages are called by EngineHost.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			EngineHost.StopCoroutines(this);
		}
	}
}
