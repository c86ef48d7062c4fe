using UnityEngine;

// On the main camera during a game: drag with the left button pans, the mouse wheel or
// PageUp/PageDown zooms, drag with the right button rotates about the point looked at.
public class CameraControl : MonoBehaviour
{
	public float panSpeed = 0.05f;
	public float zoomSpeed = 10f;
	public float rotateSpeed = 0.3f;
	public float dragThreshold = 3f;

	private bool controlEnabled;
	private Vector3 lastMousePosition;
	private Vector3 pressPosition;

	private void EnableCameraControl()
	{
		controlEnabled = true;
	}

	private void DisableCameraControl()
	{
		controlEnabled = false;
	}

	private void Update()
	{
		if (!controlEnabled)
		{
			return;
		}
		Vector3 mouse = Input.mousePosition;
		if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
		{
			pressPosition = mouse;
		}
		Vector3 delta = mouse - lastMousePosition;
		bool dragged = (mouse - pressPosition).magnitude > dragThreshold;
		if (Input.GetMouseButton(0) && dragged && delta != Vector3.zero)
		{
			Vector3 right = transform.right;
			Vector3 forward = Vector3.Cross(right, Vector3.up);
			transform.position -= (right * delta.x + forward * delta.y) * panSpeed;
			Panned();
		}
		else if (Input.GetMouseButton(1) && dragged && delta.x != 0)
		{
			transform.RotateAround(LookPoint(), Vector3.up, delta.x * rotateSpeed);
			Rotated();
		}
		float zoom = Input.GetAxis("Mouse ScrollWheel");
		if (Input.GetKey(KeyCode.PageUp))
		{
			zoom += Time.deltaTime;
		}
		if (Input.GetKey(KeyCode.PageDown))
		{
			zoom -= Time.deltaTime;
		}
		if (zoom != 0)
		{
			transform.position += transform.forward * zoom * zoomSpeed;
			Zoomed();
		}
		lastMousePosition = mouse;
	}

	// where the camera's view meets the ground plane
	private Vector3 LookPoint()
	{
		Vector3 forward = transform.forward;
		if (forward.y >= 0)
		{
			return transform.position + forward;
		}
		return transform.position + forward * (-transform.position.y / forward.y);
	}

	private void Zoomed()
	{
		if (TutorialManager.Instance != null)
		{
			TutorialManager.Instance.Zoomed();
		}
	}

	private void Panned()
	{
		if (TutorialManager.Instance != null)
		{
			TutorialManager.Instance.Panned();
		}
	}

	private void Rotated()
	{
		if (TutorialManager.Instance != null)
		{
			TutorialManager.Instance.Rotated();
		}
	}
}
