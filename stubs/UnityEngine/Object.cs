// Stand-in for UnityEngine.Object (Unity 3): base of engine objects; a destroyed object compares equal to null.
using System;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		internal bool dontDestroyOnLoad;
		private string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		// the object goes at the end of the frame in which t seconds have passed
		public static void Destroy(Object obj, float t)
		{
			if (obj)
			{
				EngineHost.QueueDestroy(obj, t);
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = EngineHost.OwnerOf(target);
			if ((object)go != null)
			{
				go.transform.root.gameObject.dontDestroyOnLoad = true;
			}
			target.dontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, true, position, rotation);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.active)
				{
					continue;
				}
				Component c = go.GetComponent(type);
				if ((object)c != null)
				{
					return c;
				}
			}
			return null;
		}

		internal Object ShallowCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			return copy;
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null;
			bool bNull = (object)b == null;
			if (aNull && bNull)
			{
				return true;
			}
			if (bNull)
			{
				return a.destroyed;
			}
			if (aNull)
			{
				return b.destroyed;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object exists)
		{
			return (object)exists != null && !exists.destroyed;
		}
	}
}
