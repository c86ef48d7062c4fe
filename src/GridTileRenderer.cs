using UnityEngine;

// Draws one grid tile and finds the height of the grid under a point.
public interface GridTileRenderer
{
	void Init(GridTile tileObject);
	void DrawTile(Vector3 pos, float angle, float scale, int dencity, float width, GridTileDescriptor tileDescriptor, GridTileState state);
	void ClearTile();
	Vector3 GetGridYPoint(Vector3 p);
}
