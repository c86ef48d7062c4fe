using UnityEngine;

// The sickness cloud over a sick ball, sized after the ball.
public class SicknessFX : MonoBehaviour
{
	public void SetScale(float s)
	{
		transform.localScale = new Vector3(s, s, s);
	}
}
