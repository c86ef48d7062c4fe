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

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = EngineHost.CallForResult(this, methodName, value) as IEnumerator;
			return routine == null ? null : StartCoroutine(routine);
		}

		public void StopAllCoroutines()
		{
			EngineHost.StopCoroutines(this);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
