using UnityEngine;

// Sits on the main camera and moves it between the two menu views and the game view.
public class CameraManager : MonoBehaviour
{
	public Transform menuView;
	public Transform menuView2;
	public Transform gameView;

	private static CameraManager instance;

	private void Awake()
	{
		instance = this;
	}

	public static void SetMenuMode()
	{
		instance.PlaceAt(instance.menuView);
	}

	public static void SetMenuMode2()
	{
		instance.PlaceAt(instance.menuView2);
	}

	public static void SetGameMode()
	{
		instance.PlaceAt(instance.gameView);
	}

	private void PlaceAt(Transform view)
	{
		if (view != null)
		{
			transform.position = view.position;
			transform.rotation = view.rotation;
		}
	}
}
