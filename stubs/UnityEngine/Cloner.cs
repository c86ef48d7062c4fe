// Stand-in for Unity's Object.Instantiate machinery (no Unity counterpart as a class): copies an object, its
// children and components with their public and private fields; references inside the copied hierarchy are remapped.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if ((object)original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = EngineHost.OwnerOf(original);
			if ((object)source == null)
			{
				return original.ShallowCopy();
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localScale = source.transform.localScale;
			copy.transform.position = place ? position : source.transform.position;
			copy.transform.rotation = place ? rotation : source.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component from = pair.Key as Component;
				if ((object)from != null && !(from is Transform))
				{
					CopyFields(from, (Component)pair.Value, map);
				}
			}
			WakeTree(copy);
			return map[original];
		}

		private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.dontDestroyOnLoad = false;
			map[source] = copy;
			map[source.transform] = copy.transform;
			if ((object)parent != null)
			{
				copy.transform.parent = parent;
			}
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component made = (Component)Activator.CreateInstance(c.GetType(), true);
				made.Attach(copy);
				copy.components.Add(made);
				map[c] = made;
			}
			foreach (Transform child in source.transform.children)
			{
				CopyTree(child.gameObject, copy.transform, map);
			}
			copy.ActiveFlag = source.active;
			return copy;
		}

		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			Behaviour fb = from as Behaviour;
			if ((object)fb != null)
			{
				((Behaviour)to).EnabledFlag = fb.enabled;
			}
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
			to.AfterClone();
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if ((object)o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				if (!array.GetType().GetElementType().IsValueType)
				{
					for (int i = 0; i < copy.Length; i++)
					{
						copy.SetValue(Remap(copy.GetValue(i), map), i);
					}
				}
				return copy;
			}
			return value;
		}

		private static void WakeTree(GameObject go)
		{
			if (go.active && go.InScene)
			{
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.destroyed)
					{
						EngineHost.Wake(mb);
					}
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				WakeTree(child.gameObject);
			}
		}
	}
}
