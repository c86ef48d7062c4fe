using UnityEngine;

// Easing curves for the GUI animations; t runs from 0 (start) to 1 (end).
public static class Tween
{
	public static float easeOutElastic(float start, float end, float t)
	{
		if (t <= 0)
		{
			return start;
		}
		if (t >= 1)
		{
			return end;
		}
		float p = 0.3f;
		float s = p / 4;
		return (end - start) * Mathf.Pow(2, -10 * t) * Mathf.Sin((t - s) * (2 * Mathf.PI) / p) + end;
	}
}
