using UnityEngine;

// Plane geometry for the grid: rotation about Y and point-in-polygon on the x/z plane.
public static class GridHelper
{
	public static Vector3 rotatePoint(Vector3 p, float angle)
	{
		float a = angle * Mathf.Deg2Rad;
		float cos = Mathf.Cos(a);
		float sin = Mathf.Sin(a);
		return new Vector3(p.x * cos + p.z * sin, p.y, p.z * cos - p.x * sin);
	}

	public static bool IsPointInPolygon(Vector2 p, Vector2[] poly)
	{
		bool inside = false;
		for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
		{
			if ((poly[i].y > p.y) != (poly[j].y > p.y)
				&& p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
			{
				inside = !inside;
			}
		}
		return inside;
	}

	public static Vector2[] VectorArray3To2(Vector3[] points)
	{
		Vector2[] result = new Vector2[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			result[i] = new Vector2(points[i].x, points[i].z);
		}
		return result;
	}
}
