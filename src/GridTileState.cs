/*
 * Per-state settings read when a tile is drawn or posed.
 */
using MessageBrockerSystem;
using UnityEngine;

public class GridTileState : MonoBehaviour {
	public Material material;
	public bool disabledState;
	public GameObject stateMeshObject;
	public float liftDistance = 0.1F;
}
