// Stand-in for UnityEngine.Physics (Unity 3): Raycast tests a ray against the enabled colliders of active scene
// objects (layer mask on GameObject.layer) and reports the nearest hit. No simulation.
namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
			{
				return false;
			}
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.active || ((1 << go.layer) & layerMask) == 0)
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					Collider col = c as Collider;
					RaycastHit hit;
					if ((object)col != null && col.enabled && !col.destroyed && col.Raycast(origin, dir, distance, out hit))
					{
						if (!found || hit.distance < hitInfo.distance)
						{
							hitInfo = hit;
							found = true;
						}
					}
				}
			}
			return found;
		}
	}
}
