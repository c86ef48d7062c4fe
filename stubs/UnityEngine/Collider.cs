// Stand-in for UnityEngine.Collider (Unity 3): a shape Physics.Raycast tests against (no physics engine).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		// the ray in the collider's local space; t is in the ray's units; false if the ray misses or starts inside
		internal virtual bool IntersectLocal(Vector3 origin, Vector3 direction, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			return false;
		}

		// world-space hit of a ray (direction normalized), within maxDistance
		internal bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 o = transform.InverseTransformPoint(origin);
			Vector3 d = transform.InverseTransformPoint(origin + direction) - o;
			float t;
			Vector3 n;
			if (!IntersectLocal(o, d, out t, out n) || t > maxDistance)
			{
				return false;
			}
			Vector3 s = transform.lossyScale;
			Vector3 scaled = new Vector3(Inv(n.x, s.x), Inv(n.y, s.y), Inv(n.z, s.z));
			hit.point = origin + direction * t;
			hit.normal = (transform.rotation * scaled).normalized;
			hit.distance = t;
			hit.collider = this;
			return true;
		}

		private static float Inv(float a, float b)
		{
			return b == 0f ? a : a / b;
		}
	}
}
