/*
 * Turns the descriptor's local outline and centre into world points: outline points are normalized
 * to unit length, the centre is not; both are rotated by angle, scaled in x and z, and offset by
 * pos, so y equals pos.y.
 */
using MessageBrockerSystem;
using UnityEngine;

public class GridTileDescriptor : MonoBehaviour {
	public Vector3[] points;
	public Vector3 centerPoint;
	
	public Vector3[] GetWorldPoints(Vector3 pos, float angle, float scale) {
		Vector3[] rp = new Vector3[points.Length];
		for(int i = 0; i < points.Length; i++) {
			Vector3 uvPoint = points[i].normalized;
			Vector3 uvPointRotated = GridHelper.rotatePoint(uvPoint, angle);
			rp[i] = Vector3.Scale(uvPointRotated, new Vector3(scale, 0, scale)) + pos;
		}
		return rp;
	}
	
	public Vector3 GetWorldCenterPoint(Vector3 pos, float angle, float scale) {
		Vector3 uvPointRotated = GridHelper.rotatePoint(centerPoint, angle);
		return Vector3.Scale(uvPointRotated, new Vector3(scale, 0, scale)) + pos;
	}
}
