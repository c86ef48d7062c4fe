using MessageBrockerSystem;
using UnityEngine;

public class GridTileLineRenderer : MonoBehaviour, GridTileRenderer {
	private LineRenderer lineRenderer;
	private Terrain terrain;
	
	private int position;
	private int vertexCount;
	
	public float maxHeight = 500;
	public float spaceMultiplier = 0.03F;
	
	public void Init(GridTile tileObject) {
		lineRenderer = GetComponent("LineRenderer") as LineRenderer;
		terrain = Terrain.activeTerrain;
	}
	
	public void DrawTile(Vector3 pos, float angle, float scale, int dencity, float width, GridTileDescriptor tileDescriptor, GridTileState state) {
		ClearTile();
		lineRenderer.material = state.material;
		lineRenderer.SetWidth(width, width);
		// The outline is shrunk so neighbouring tiles leave a gap; scale 10 with 0.03 draws at
		// 9.7.
		Vector3[] rect = tileDescriptor.GetWorldPoints(pos, angle, scale*(1-spaceMultiplier));
		int x = 0;
		for(; x < rect.Length-1; x++) DrawLine(rect[x].x, rect[x].z, rect[x+1].x, rect[x+1].z, dencity);
		// x ends at the last point, so this closes the outline back to the first.
		DrawLine(rect[x].x, rect[x].z, rect[0].x, rect[0].z, dencity);
	}
	
	// this clears tile by setting vertex count to 0
	public void ClearTile() {
		lineRenderer.SetVertexCount(0);
		// position and vertexCount must be reset together, because DrawLine appends after the
		// vertices already written.
		position = 0;
		vertexCount = 0;
	}
	
	// Ground point is just a point on the ground in given point x and z
	public Vector3 GetGroundPoint(Vector3 p) {
		return new Vector3(p.x, 0, p.z) + new Vector3(0, terrain.SampleHeight(new Vector3(p.x, 0, p.z)), 0);
	}
	
	// Grid Y point is a point @maxHeight in y, with same x and z
	// from which we raytrace to the object that uses "Grid Y Point" as it's layer
	// if we raytrace successfully we return that hit point, otherwise we return terrain height
	// this way we get y coordinate for a point x and z that lies on grid layer. 
	public Vector3 GetGridYPoint(Vector3 p) {
		Vector3 rayPoint = new Vector3(p.x, maxHeight, p.z);
		RaycastHit hitInfo;
		int layerMask = 1 << 8; // GridYPoint Layer
		// The ray starts at maxHeight, so grid surfaces above it are never hit.
		if(Physics.Raycast(rayPoint, -Vector3.up, out hitInfo, Mathf.Infinity, layerMask)) return hitInfo.point;
		return GetGroundPoint(p);
	}
	
	// this function draws a line between 2 points, which is split in @dencity of segments
	private void DrawLine(float x1, float z1, float x2, float z2, int dencity) {
		Vector3 startPoint = new Vector3(x1, 0, z1);
		Vector3 endPoint = new Vector3(x2, 0, z2);
		Vector3 currentPoint = startPoint;
		float distanceFactor = 1f/dencity;
		float currentDistanceFactor = 0;
		
		// Each line appends dencity+1 vertices. A four-point tile at density 10 ends with 44, all
		// following one another in one line.
		vertexCount += dencity+1;
		lineRenderer.SetVertexCount(vertexCount);
		
		for(int i = 0; i < dencity; i++) {
			
			lineRenderer.SetPosition(position, GetGridYPoint(currentPoint));
			position++;
			
			// calculate next point
			currentDistanceFactor += distanceFactor;
			currentPoint = Vector3.Lerp(startPoint, endPoint, currentDistanceFactor);
		}
		lineRenderer.SetPosition(position, GetGridYPoint(endPoint));
		position++;
	}
}
