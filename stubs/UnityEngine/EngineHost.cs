// Stand-in for the Unity player loop (no Unity counterpart): the driver the host and the tests use to run frames,
// plus the engine's own bookkeeping (scene objects, messages, coroutines, deferred destroys, settings).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class EngineHost
	{
		private class PendingDestroy
		{
			public Object target;
			public double due;
		}

		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
		private static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
		private static string pendingLevel;

		// ---- settings ----

		// seconds of game time one Step() advances (before Time.timeScale)
		public static float FrameTime = 0.02f;

		// where Debug.Log lines go
		public static TextWriter LogWriter = Console.Out;

		// true: an exception thrown by a script message (Update, Start, a coroutine ...) is rethrown from Step();
		// false (Unity's way): it is logged, kept in LastException, and the frame goes on
		public static bool RethrowExceptions;

		public static Exception LastException;

		// called by Application.LoadLevel(name) at the end of the frame, after the old scene is gone: builds the new one
		public static Action<string> LevelLoader;

		// the PlayerPrefs file; default: env MONSTERBALL_PREFS, else <user app data>/MonsterBall/PlayerPrefs.txt
		public static string PrefsPath
		{
			get { return PlayerPrefs.FilePath; }
			set { PlayerPrefs.FilePath = value; }
		}

		// "host:port" that every WWW request goes to instead of the URL's own; default: env MONSTERBALL_WWW_HOST,
		// else 127.0.0.1 with the URL's port (nothing leaves this machine)
		public static string WWWHost = Environment.GetEnvironmentVariable("MONSTERBALL_WWW_HOST");

		// true once Application.Quit() was called
		public static bool QuitRequested;

		// ---- driver ----

		// destroys every object (without messages), stops coroutines, resets the clock, Input and the settings of a run
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			objects.Clear();
			coroutines.Clear();
			destroys.Clear();
			pendingLevel = null;
			Time.Reset();
			Input.Reset();
			Event.current = null;
			GUI.Reset();
			Screen.SetResolution(1024, 768, false);
			Application.loadedLevelName = "";
			QuitRequested = false;
			LastException = null;
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		// Step() until `seconds` of frame time (unscaled) have passed, at least one frame
		public static void RunFor(float seconds)
		{
			double end = Time.realNow + seconds - 1E-05;
			do
			{
				Step();
			}
			while (Time.realNow < end && FrameTime > 0f);
		}

		// one frame: clock, pending Start, Update, coroutines, LateUpdate, OnGUI events, deferred destroys and level load
		public static void Step()
		{
			Time.frames++;
			Time.delta = FrameTime * Time.timeScale;
			Time.now += Time.delta;
			Time.realNow += FrameTime;

			bool startedOne = true;
			while (startedOne)
			{
				startedOne = false;
				foreach (MonoBehaviour mb in Behaviours())
				{
					if (mb.awoken && !mb.started && mb.enabled && !mb.destroyed && mb.gameObject.active)
					{
						mb.started = true;
						startedOne = true;
						Message(mb, "Start");
					}
				}
			}
			SendMouseDown();
			Broadcast("Update");
			RunCoroutines();
			Broadcast("LateUpdate");
			foreach (Event e in Input.TakeEvents())
			{
				Event.current = e;
				Broadcast("OnGUI");
			}
			Event.current = null;
			EndOfFrame();
			Input.EndFrame();
		}

		// Unity sends OnMouseDown, on a left press, to the object whose collider is under the mouse, seen through the
		// enabled cameras from the highest depth down: the first camera that sees one
		private static void SendMouseDown()
		{
			if (!Input.GetMouseButtonDown(0))
			{
				return;
			}
			Camera[] cameras = Camera.allCameras;
			Array.Sort(cameras, (a, b) => b.depth.CompareTo(a.depth));
			foreach (Camera cam in cameras)
			{
				RaycastHit hit;
				if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, cam.farClipPlane))
				{
					foreach (Component c in hit.collider.gameObject.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if ((object)mb != null && mb.enabled && !mb.destroyed)
						{
							Message(mb, "OnMouseDown");
						}
					}
					return;
				}
			}
		}

		// an object kept out of the scene, to Instantiate from (as a prefab asset): it gets no messages and is not
		// found by Find, FindObjectOfType or Raycast; nor are the objects parented under it
		public static GameObject CreatePrefab(string name)
		{
			return new GameObject(name, true);
		}

		// ---- input, as the host or a test sets it (Input.* and Event.current read it) ----

		public static void SetMousePosition(float x, float y)
		{
			Input.mouse = new Vector3(x, y, 0f);
		}

		// the button goes down in the next frame and stays held until ReleaseMouseButton
		public static void PressMouseButton(int button)
		{
			Input.Press(button);
		}

		public static void ReleaseMouseButton(int button)
		{
			Input.Release(button);
		}

		// the key goes down in the next frame and stays held until ReleaseKey
		public static void PressKey(KeyCode key)
		{
			Input.PressKey(key);
		}

		public static void ReleaseKey(KeyCode key)
		{
			Input.ReleaseKey(key);
		}

		// characters typed in the next frame (Input.inputString)
		public static void TypeText(string text)
		{
			Input.Type(text);
		}

		public static void SetAxis(string axisName, float value)
		{
			Input.axes[axisName] = value;
		}

		// ---- engine internals ----

		internal static void WriteLog(string line)
		{
			if (LogWriter != null)
			{
				LogWriter.WriteLine(line);
			}
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static List<GameObject> SceneObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in objects)
			{
				if (go.InScene)
				{
					list.Add(go);
				}
			}
			return list;
		}

		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
			{
				foreach (Component c in go.components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null)
					{
						list.Add(mb);
					}
				}
			}
			return list;
		}

		private static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.active && mb.gameObject.InScene)
				{
					Message(mb, message);
				}
			}
		}

		internal static GameObject OwnerOf(Object o)
		{
			GameObject go = o as GameObject;
			if ((object)go != null)
			{
				return go;
			}
			Component c = o as Component;
			return (object)c == null ? null : c.gameObject;
		}

		internal static Type FindType(string className)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type t in SafeTypes(a))
				{
					if (t.Name == className && typeof(Component).IsAssignableFrom(t))
					{
						return t;
					}
				}
			}
			throw new ArgumentException("No component class named " + className);
		}

		private static Type[] SafeTypes(Assembly a)
		{
			try
			{
				return a.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return Array.FindAll(e.Types, t => t != null);
			}
		}

		// first Awake (after UnityScript's top-level Main()), then OnEnable: when the script becomes live
		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Message(mb, "Main");
				Message(mb, "Awake");
			}
			if (mb.enabled && !mb.destroyed && mb.gameObject.active)
			{
				Message(mb, "OnEnable");
			}
		}

		private static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo[] found;
			if (!methodCache.TryGetValue(key, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						{
							list.Add(m);
						}
					}
				}
				found = list.ToArray();
				methodCache[key] = found;
			}
			return found;
		}

		private static MethodInfo Pick(MonoBehaviour mb, string name, object value)
		{
			MethodInfo noArgs = null;
			foreach (MethodInfo m in Methods(mb.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (noArgs == null)
					{
						noArgs = m;
					}
				}
				else if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))
				{
					return m;
				}
			}
			return noArgs;
		}

		// a message the engine sends (Awake, Start, Update ...): exceptions are logged as Unity does
		internal static void Message(MonoBehaviour mb, string name)
		{
			try
			{
				Call(mb, name, null);
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		private static void Report(Exception e)
		{
			LastException = e;
			WriteLog("Exception: " + e);
			if (RethrowExceptions)
			{
				ExceptionDispatchInfo.Capture(e).Throw();
			}
		}

		// calls the named method (any visibility) with value if it takes one; an IEnumerator result runs as a coroutine
		internal static bool Call(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = Pick(mb, name, value);
			if (m == null)
			{
				return false;
			}
			object result = Invoke(mb, m, value);
			IEnumerator routine = result as IEnumerator;
			if (routine != null)
			{
				StartCoroutine(mb, routine);
			}
			return true;
		}

		private static object Invoke(MonoBehaviour mb, MethodInfo m, object value)
		{
			try
			{
				return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				return null;
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			Coroutine co = new Coroutine(mb, routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if ((object)co.owner == (object)mb)
				{
					co.done = true;
					coroutines.Remove(co);
				}
			}
		}

		private static void Advance(Coroutine co)
		{
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				co.done = true;
				coroutines.Remove(co);
				Report(e);
				return;
			}
			if (!more)
			{
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			object y = co.routine.Current;
			co.resumeFrame = Time.frames + 1;
			co.waitFor = y;
			WaitForSeconds wait = y as WaitForSeconds;
			if (wait != null)
			{
				co.resumeTime = Time.now + wait.seconds;
			}
			IEnumerator nested = y as IEnumerator;
			if (nested != null)
			{
				co.waitFor = StartCoroutine(co.owner, nested);
			}
		}

		private static bool Ready(Coroutine co)
		{
			if (Time.frames < co.resumeFrame)
			{
				return false;
			}
			if (co.waitFor is WaitForSeconds)
			{
				return Time.now >= co.resumeTime - 1E-05;
			}
			Coroutine other = co.waitFor as Coroutine;
			if (other != null)
			{
				return other.done;
			}
			WWW www = co.waitFor as WWW;
			if (www != null)
			{
				return www.isDone;
			}
			return true;
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done)
				{
					continue;
				}
				if (co.owner.destroyed)
				{
					co.done = true;
					coroutines.Remove(co);
					continue;
				}
				if (Ready(co))
				{
					Advance(co);
				}
			}
		}

		// ---- destroy and level load ----

		internal static void QueueDestroy(Object target, float delay)
		{
			PendingDestroy p = new PendingDestroy();
			p.target = target;
			p.due = Time.now + delay;
			destroys.Add(p);
		}

		private static void EndOfFrame()
		{
			foreach (PendingDestroy p in destroys.ToArray())
			{
				if (p.due <= Time.now + 1E-05)
				{
					destroys.Remove(p);
					DestroyNow(p.target);
				}
			}
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevelNow(level);
			}
		}

		internal static void DestroyNow(Object target)
		{
			if (target.destroyed)
			{
				return;
			}
			GameObject go = target as GameObject;
			if ((object)go != null)
			{
				DestroyObject(go);
				return;
			}
			Component c = target as Component;
			if ((object)c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not allowed.");
					return;
				}
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
				return;
			}
			target.destroyed = true;
		}

		private static void DestroyObject(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray())
			{
				DestroyObject(child.gameObject);
			}
			foreach (Component c in go.components.ToArray())
			{
				DestroyComponent(c);
			}
			go.destroyed = true;
			Transform parent = go.transform.parent;
			if ((object)parent != null)
			{
				parent.children.Remove(go.transform);
			}
			objects.Remove(go);
		}

		private static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && mb.awoken && c.gameObject.InScene)
			{
				if (mb.enabled && c.gameObject.active)
				{
					Message(mb, "OnDisable");
				}
				Message(mb, "OnDestroy");
				StopCoroutines(mb);
			}
			c.destroyed = true;
		}

		internal static void QueueLevel(string name)
		{
			pendingLevel = name;
		}

		private static void LoadLevelNow(string name)
		{
			foreach (GameObject go in SceneObjects())
			{
				if ((object)go.transform.parent == null && !go.dontDestroyOnLoad && !go.destroyed)
				{
					DestroyObject(go);
				}
			}
			Application.loadedLevelName = name;
			if (LevelLoader != null)
			{
				LevelLoader(name);
			}
			foreach (GameObject go in SceneObjects())
			{
				go.Deliver("OnLevelWasLoaded", 0);
			}
		}
	}
}
