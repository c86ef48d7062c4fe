using MessageBrockerSystem;
using UnityEngine;

public class GridTileTextureRenderer : MonoBehaviour, GridTileRenderer {
	public GameObject tilePrefab;
	
	private GameObject tile;
	private GameObject stateMesh;
	private Terrain terrain;
	
	private int position;
	private int vertexCount;
	
	public float maxHeight = 500;
	public float liftDistance = 0.1F;
	
	
	private GridTile tileObject;
	private Transform tileTransform;
	
	public void Init(GridTile tileObject) {
		if(tilePrefab == null) Debug.LogError("No tile prefab found");
		this.tileObject = tileObject;
		GameObject tileContainer = GameObject.Find("TileContainer");
		tile = Instantiate(tilePrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		tileTransform = tile.transform;
		tileTransform.parent = tileContainer.transform;
		terrain = Terrain.activeTerrain;
	}
	
	public void DrawTile(Vector3 pos, float angle, float scale, int dencity, float width, GridTileDescriptor tileDescriptor, GridTileState state) {
		Vector3 tilePoint = GetGridYPoint(pos);
		tilePoint.y = tilePoint.y + state.liftDistance;
		tileTransform.position = tilePoint;
		float s = scale*2;
		tileTransform.localScale = new Vector3(s,s,s);
		tileTransform.rotation = Quaternion.identity;
		tileTransform.Rotate(Vector3.up * (90-angle));
		if(state.stateMeshObject != null) {
			if(stateMesh != null) Destroy(stateMesh);
			stateMesh = Instantiate(state.stateMeshObject, tilePoint, Quaternion.identity) as GameObject;
			stateMesh.transform.localScale = new Vector3(s,s,s);
			stateMesh.transform.Rotate(Vector3.up * (90-angle));
			if(tileObject.StateGroupName != "") {
				GameObject stateContainer = GameObject.Find("container_"+tileObject.StateGroupName);
				stateMesh.transform.parent = stateContainer.transform;
			}
		} else if(stateMesh != null) {
			Destroy(stateMesh);
			stateMesh = null;
		}
	}
	
	public void ClearTile() {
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
		if(Physics.Raycast(rayPoint, -Vector3.up, out hitInfo, Mathf.Infinity, layerMask)) return hitInfo.point;
		return GetGroundPoint(p);
	}
}
