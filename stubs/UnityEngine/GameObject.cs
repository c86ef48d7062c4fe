// Stand-in for UnityEngine.GameObject (Unity 3): a named scene object carrying components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isPrefab;
		private bool isActive = true;
		private Transform ownTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			ownTransform = new Transform();
			ownTransform.Attach(this);
			components.Add(ownTransform);
			EngineHost.Register(this);
		}

		internal GameObject(string name, bool asPrefab) : this(name)
		{
			isPrefab = asPrefab;
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }
		public AudioSource audio { get { return GetComponent(typeof(AudioSource)) as AudioSource; } }
		public Camera camera { get { return GetComponent(typeof(Camera)) as Camera; } }
		public Animation animation { get { return GetComponent(typeof(Animation)) as Animation; } }
		public Light light { get { return GetComponent(typeof(Light)) as Light; } }
		public ParticleEmitter particleEmitter { get { return GetComponent(typeof(ParticleEmitter)) as ParticleEmitter; } }
		public Collider collider { get { return GetComponent(typeof(Collider)) as Collider; } }

		// an object inside a prefab (see EngineHost.CreatePrefab) is an asset: no messages, not found, not hit
		internal bool InScene
		{
			get { return !destroyed && !transform.root.gameObject.isPrefab; }
		}

		// Unity 3: each object has its own active flag; a parent's flag does not hide its children
		public bool active
		{
			get { return isActive; }
			set
			{
				if (isActive == value)
				{
					return;
				}
				isActive = value;
				if (!InScene)
				{
					return;
				}
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null)
					{
						continue;
					}
					if (value)
					{
						EngineHost.Wake(mb);
					}
					else
					{
						EngineHost.StopCoroutines(mb);
						if (mb.enabled && mb.awoken)
						{
							EngineHost.Message(mb, "OnDisable");
						}
					}
				}
			}
		}

		// sets the flag without messages (used while copying)
		internal bool ActiveFlag
		{
			set { isActive = value; }
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActiveRecursively(state);
			}
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (go.active && go.MatchesPath(name))
				{
					return go;
				}
			}
			return null;
		}

		// "a/b" names an object b whose parent is a; a leading '/' anchors the path at a root object
		private bool MatchesPath(string path)
		{
			bool rooted = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			Transform t = transform;
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if ((object)t == null || t.gameObject.name != parts[i])
				{
					return false;
				}
				t = t.parent;
			}
			return !rooted || (object)t == null;
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (go.active && go.tag == tag)
				{
					return go;
				}
			}
			return null;
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType);
			c.Attach(this);
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && active && InScene)
			{
				EngineHost.Wake(mb);
			}
			return c;
		}

		public Component AddComponent(string className)
		{
			return AddComponent(EngineHost.FindType(className));
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponentInChildren(Type type)
		{
			if (active)
			{
				Component c = GetComponent(type);
				if ((object)c != null)
				{
					return c;
				}
			}
			for (int i = 0; i < transform.childCount; i++)
			{
				Component c = transform.GetChild(i).gameObject.GetComponentInChildren(type);
				if ((object)c != null)
				{
					return c;
				}
			}
			return null;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, found);
			return found.ToArray();
		}

		private void CollectInChildren(Type type, List<Component> found)
		{
			if (active)
			{
				foreach (Component c in components)
				{
					if (!c.destroyed && type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.CollectInChildren(type, found);
			}
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
			}
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = transform; (object)t != null; t = t.parent)
			{
				received |= t.gameObject.Deliver(methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
			}
		}

		// calls the method (private too) on every script of this active object; true if one received it
		internal bool Deliver(string methodName, object value)
		{
			if (!active || destroyed)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.destroyed)
				{
					received |= EngineHost.Call(mb, methodName, value);
				}
			}
			return received;
		}
	}
}
