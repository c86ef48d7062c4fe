// Stand-in for UnityEngine.SphereCollider (Unity 3): a sphere (centre, radius) in the object's space.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override bool IntersectLocal(Vector3 origin, Vector3 direction, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			Vector3 oc = origin - center;
			float a = Vector3.Dot(direction, direction);
			float b = Vector3.Dot(oc, direction);
			float c = Vector3.Dot(oc, oc) - radius * radius;
			if (c <= 0f || a == 0f)
			{
				return false;
			}
			float disc = b * b - a * c;
			if (disc < 0f)
			{
				return false;
			}
			t = (-b - Mathf.Sqrt(disc)) / a;
			if (t < 0f)
			{
				return false;
			}
			normal = (origin + direction * t - center).normalized;
			return true;
		}
	}
}
