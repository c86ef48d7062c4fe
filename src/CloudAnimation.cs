using System.Collections;
using UnityEngine;

// The drifting clouds of the menu backdrop; hidden while a game is on.
public class CloudAnimation : MonoBehaviour
{
	public Vector3 speed;

	private static ArrayList clouds = new ArrayList();

	private void Awake()
	{
		clouds.Add(this);
	}

	private void Update()
	{
		transform.position += speed * Time.deltaTime;
	}

	public static void DisableClouds()
	{
		SetClouds(false);
	}

	public static void EnableClouds()
	{
		SetClouds(true);
	}

	private static void SetClouds(bool active)
	{
		foreach (CloudAnimation cloud in clouds.ToArray())
		{
			if (cloud == null)
			{
				clouds.Remove(cloud);
			}
			else
			{
				cloud.gameObject.active = active;
			}
		}
	}
}
