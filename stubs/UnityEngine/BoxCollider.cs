// Stand-in for UnityEngine.BoxCollider (Unity 3): a box (centre, size) in the object's space.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool IntersectLocal(Vector3 origin, Vector3 direction, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			float near = float.NegativeInfinity;
			float far = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				float min = center[i] - size[i] * 0.5f;
				float max = center[i] + size[i] * 0.5f;
				if (direction[i] == 0f)
				{
					if (origin[i] < min || origin[i] > max)
					{
						return false;
					}
					continue;
				}
				float t1 = (min - origin[i]) / direction[i];
				float t2 = (max - origin[i]) / direction[i];
				float s = -1f;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					s = 1f;
				}
				if (t1 > near)
				{
					near = t1;
					axis = i;
					sign = s;
				}
				if (t2 < far)
				{
					far = t2;
				}
				if (near > far)
				{
					return false;
				}
			}
			if (axis < 0 || near < 0f)
			{
				return false;
			}
			t = near;
			normal[axis] = sign;
			return true;
		}
	}
}
