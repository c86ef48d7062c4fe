/*
 * Places one grid cell in the world from its tile model, position, angle and scale, draws it
 * through the renderer fetched in InitValues, and holds one posed game object and one decoration
 * object. InitValues and SetGrid must run before use, and a state must be set before Redraw or
 * posing, since those read the state field, which starts null. State changes redraw the tile and
 * notify the Grid; a disabled state blocks posing, removing and reading the posed object.
 */
using NetworkedCombatEngine.Common;
using MessageBrockerSystem;
using UnityEngine;

public class GridTile : MonoBehaviour {
	public GridTileDescriptor tileDescriptor;
	public float yOffset;
	public float width = 0.04F;
	public GridTileState[] states;
	
	private int dencity = 100;
	private float angle;
	private float scale = 1;
	
	private int disabledType = 2;
	private bool freeState = true;
	private ITile tileModel;
	private Vector3 tilePosition;
	private Grid grid;
	
	private GridTileRenderer tileRenderer;
	private GameObject posedObject;
	private int tileObjectId = -1;
	private GameObject tileObject;
	
	private GridTileState state;
	private string stateGroupName = "";
	public string StateGroupName {get {return stateGroupName;}}
	
	public void SetGrid(Grid grid) {
		this.grid = grid;
	}
	
	public void InitValues(Vector3 pos, float angle, float scale, int dencity, ITile tileModel) {
		this.tileModel = tileModel;
		this.tilePosition = pos;
		this.angle = angle;
		this.scale = scale;
		this.dencity = dencity;
		// The renderer is fetched by type name; a missing component leaves it null and Init throws
		// NullReferenceException.
		tileRenderer = GetComponent("GridTileTextureRenderer") as GridTileRenderer;
		tileRenderer.Init(this);
	}
	
	public void Redraw() {
		// Only draw actual tile if not disabled and not disabled tile type
		if(!state.disabledState && tileModel.Type != disabledType) tileRenderer.DrawTile(tilePosition, angle, scale, dencity, width, tileDescriptor, state);
		else tileRenderer.ClearTile();
	}
	
	public bool IsPointInTile(Vector3 point) {
		Vector2 p = new Vector2(point.x, point.z);
		return GridHelper.IsPointInPolygon(p, GridHelper.VectorArray3To2(tileDescriptor.GetWorldPoints(tilePosition, angle, scale)));
	}

	public Vector3 GetObjectPosition() {
		return GetZeroObjectPosition() + new Vector3(0, yOffset, 0);
	}

	private Vector3 GetZeroObjectPosition() {
		return tileRenderer.GetGridYPoint(tileDescriptor.GetWorldCenterPoint(tilePosition,angle,scale));
	}
	
	public void PoseObject(GameObject obj) {
		// On a disabled state the object is neither moved nor recorded, and the grid is not told.
		if(state.disabledState) return;
		obj.transform.position = GetObjectPosition();
		posedObject = obj;
		grid.ObjectPosedToTile(this, obj);
	}
	
	public GameObject RemoveObject() {
		if(state.disabledState) return null;
		if(!IsFree()) {
			GameObject temp = posedObject;
			posedObject = null;
			return temp;
		} else return null;
	}
	
	public void SetTileObject(int id, GameObject obj, float y, float ang) {
		tileObjectId = id;
		if(tileObject != null) {
			tileObject.SendMessage("BeforeDestroyFromTile", null, SendMessageOptions.DontRequireReceiver); // message that object will be destroyed
			Destroy(tileObject);
		}
		if(obj != null) {
			tileObject = Instantiate(obj, GetZeroObjectPosition() + new Vector3(0,y,0), Quaternion.identity) as GameObject;
			// Rotation is relative to the tile angle: ang 90 on a tile at 30 turns the object by
			// 60 degrees. The height uses y, not yOffset.
			tileObject.transform.Rotate(Vector3.up * (ang - angle));
			tileObject.SendMessage("BeforeSetToTile", tileModel, SendMessageOptions.DontRequireReceiver); // send message before it sets to tile
		} else tileObject = null;
	}
	
	public void RemoveTileObject() {
		// Clears the object but leaves the id at 0, not the initial -1.
		SetTileObject(0, null, 0, 0);
	}
	
	public GameObject GetTileObject() { return tileObject; }
	public int GetTileObjectId() { return tileObjectId; }
	
	public GameObject GetPosedObject() {
		if(state.disabledState) return null;
		return posedObject;
	}
	
	public bool IsFree() { return posedObject == null; }
	
	public GridTileState GetState() { return state; }
	public void SetState(int i) {
		// States are compared by name, so re-setting the current state neither redraws nor
		// notifies the grid; an index outside states throws IndexOutOfRangeException.
		if(state == null || state.name != states[i].name) {
			state = states[i];
			UpdateState();
			grid.TileStateChanged(this);
		}
	}
	
	public void SetState(string stateName) {
		// An unknown name changes nothing.
		for(int i = 0; i < states.Length; i++) {
			if(states[i].name == stateName) {
				SetState(i);
				return;
			}
		}
	}
	
	public void SetGroupState(string groupName, string stateName) {
		stateGroupName = groupName;
		SetState(stateName);
	}
	
	public void ClearGroupState() {
		stateGroupName = "";
		SetState(0);
	}
	
	private void UpdateState() { Redraw(); }
	
	public Vector3 GetWorldCenter() { return tileDescriptor.GetWorldCenterPoint(tilePosition, angle, scale); }

	public int GetId() { return tileModel.Id; }
	public int IPos { get { return this.tileModel.IPos; } }
	public int JPos { get { return this.tileModel.JPos; } }
}
