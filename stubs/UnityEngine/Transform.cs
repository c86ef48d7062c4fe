// Stand-in for UnityEngine.Transform (Unity 3): position, rotation and scale in a parent/child hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		private Vector3 m_LocalPosition = Vector3.zero;
		private Quaternion m_LocalRotation = Quaternion.identity;
		private Vector3 m_LocalScale = Vector3.one;
		private Transform m_Parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		// setting the parent keeps the world position, rotation and (roughly) scale, as Unity does
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if ((object)m_Parent == (object)value)
				{
					return;
				}
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				if ((object)m_Parent != null)
				{
					m_Parent.children.Remove(this);
				}
				m_Parent = value;
				if ((object)value != null)
				{
					value.children.Add(this);
				}
				position = pos;
				rotation = rot;
				Vector3 ps = (object)value == null ? Vector3.one : value.lossyScale;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}

		private static float Div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_Parent != null)
				{
					t = t.m_Parent;
				}
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		// finds a child by name, or by a path "a/b" below this transform
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children)
				{
					if (c.gameObject.name == part)
					{
						found = c;
						break;
					}
				}
				if ((object)found == null)
				{
					return null;
				}
				t = found;
			}
			return t;
		}

		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z));
		}

		public void Rotate(Vector3 eulerAngles)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulerAngles);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1E-10f)
			{
				rotation = Quaternion.LookRotation(dir);
			}
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return (object)m_Parent == null ? local : m_Parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = (object)m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (local - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}
	}
}
