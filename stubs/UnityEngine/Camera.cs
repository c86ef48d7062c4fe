// Stand-in for UnityEngine.Camera (Unity 3): nothing is rendered; it maps screen points to world rays and points
// (perspective or orthographic). Camera.main is the first of allCameras tagged "MainCamera".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public bool orthographic;
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
				{
					if (c.gameObject.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		// the enabled cameras on active objects
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> cameras = new List<Camera>();
				foreach (GameObject go in EngineHost.SceneObjects())
				{
					Camera c = go.camera;
					if (go.active && (object)c != null && c.enabled)
					{
						cameras.Add(c);
					}
				}
				return cameras.ToArray();
			}
		}

		public float aspect
		{
			get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
		}

		// the camera-space offset (at distance 1 for perspective) of a screen point
		private Vector3 Offset(Vector3 screen)
		{
			float nx = Screen.width == 0 ? 0f : screen.x / Screen.width * 2f - 1f;
			float ny = Screen.height == 0 ? 0f : screen.y / Screen.height * 2f - 1f;
			if (orthographic)
			{
				return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0f);
			}
			float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(nx * tan * aspect, ny * tan, 1f);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 o = Offset(position);
			if (orthographic)
			{
				return new Ray(transform.position + transform.rotation * new Vector3(o.x, o.y, nearClipPlane), transform.forward);
			}
			Vector3 dir = transform.rotation * o;
			return new Ray(transform.position + dir * nearClipPlane, dir);
		}

		// position.z is the distance in front of the camera
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 o = Offset(position);
			if (orthographic)
			{
				return transform.position + transform.rotation * new Vector3(o.x, o.y, position.z);
			}
			return transform.position + transform.rotation * (o * position.z);
		}
	}
}
