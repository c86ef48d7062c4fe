// Stand-in for UnityEngine.Quaternion (Unity 3): rotations, with Unity's Euler order (Z, then X, then Y).
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis = axis.normalized;
			double half = angle * Math.PI / 360.0;
			float s = (float)Math.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public Vector3 eulerAngles
		{
			get
			{
				float m00 = 1f - 2f * (y * y + z * z);
				float m02 = 2f * (x * z + w * y);
				float m10 = 2f * (x * y + w * z);
				float m11 = 1f - 2f * (x * x + z * z);
				float m12 = 2f * (y * z - w * x);
				float m20 = 2f * (x * z - w * y);
				float m22 = 1f - 2f * (x * x + y * y);
				double ex, ey, ez;
				if (Math.Abs(m12) < 0.99999f)
				{
					ex = Math.Asin(-m12);
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				}
				else
				{
					ex = m12 < 0f ? Math.PI / 2 : -Math.PI / 2;
					ey = Math.Atan2(-m20, m00);
					ez = 0;
				}
				return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
			}
			set
			{
				this = Euler(value);
			}
		}

		private static float Wrap(double radians)
		{
			double d = radians * 180.0 / Math.PI;
			d = d % 360.0;
			if (d < 0)
			{
				d += 360.0;
			}
			return (float)d;
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward.normalized;
			if (f.sqrMagnitude < 1E-10f)
			{
				return identity;
			}
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1E-10f)
			{
				r = Vector3.Cross(Math.Abs(f.x) < 0.9f ? Vector3.right : Vector3.forward, f);
				r = Vector3.Cross(f, r);
			}
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			return FromBasis(r, u, f);
		}

		private static Quaternion FromBasis(Vector3 c0, Vector3 c1, Vector3 c2)
		{
			float m00 = c0.x, m10 = c0.y, m20 = c0.z;
			float m01 = c1.x, m11 = c1.y, m21 = c1.z;
			float m02 = c2.x, m12 = c2.y, m22 = c2.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return q.Normalized();
		}

		private Quaternion Normalized()
		{
			float m = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
			if (m < 1E-10f)
			{
				return identity;
			}
			return new Quaternion(x / m, y / m, z / m, w / m);
		}

		public static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static Quaternion Slerp(Quaternion from, Quaternion to, float t)
		{
			t = Mathf.Clamp01(t);
			float cos = Dot(from, to);
			if (cos < 0f)
			{
				cos = -cos;
				to = new Quaternion(-to.x, -to.y, -to.z, -to.w);
			}
			float k0, k1;
			if (cos > 0.9995f)
			{
				k0 = 1f - t;
				k1 = t;
			}
			else
			{
				double a = Math.Acos(cos);
				double s = Math.Sin(a);
				k0 = (float)(Math.Sin((1 - t) * a) / s);
				k1 = (float)(Math.Sin(t * a) / s);
			}
			return new Quaternion(from.x * k0 + to.x * k1, from.y * k0 + to.y * k1, from.z * k0 + to.z * k1, from.w * k0 + to.w * k1).Normalized();
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2f;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

		public override bool Equals(object other)
		{
			return other is Quaternion && this == (Quaternion)other;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
