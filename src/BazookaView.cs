using UnityEngine;

// The bazooka tile's tank: it takes a ball in, turns its barrel towards a target and fires.
public class BazookaView : MonoBehaviour
{
	public Transform fire;
	public GameObject misslePrefab;
	public float smoothLookDamping = 6f;

	private Transform ball;
	private Vector3 lookPoint = Vector3.zero;

	private void EnableAnimations()
	{
		animation.Play();
	}

	private void StartControl(Transform ball)
	{
		this.ball = ball;
	}

	private void StopControl()
	{
		ball = null;
		lookPoint = Vector3.zero;
		animation.Stop();
	}

	private void SmoothLookAt(Vector3 point)
	{
		lookPoint = point;
	}

	private void AnimateShoot()
	{
		animation.CrossFade("shoot", 0.1f);
	}

	private void LateUpdate()
	{
		if (ball != null && lookPoint != Vector3.zero)
		{
			Vector3 target = new Vector3(lookPoint.x, transform.position.y, lookPoint.z);
			Quaternion rotation = Quaternion.LookRotation(target - transform.position);
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * smoothLookDamping);
		}
	}
}
