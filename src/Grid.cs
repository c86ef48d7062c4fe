using System.Collections;
using UnityEngine;
using NetworkedCombatEngine;
using NetworkedCombatEngine.Common;

// Sits on "grid": builds a GridTile object for each tile of the model, placed by the
// GridLayout next to it, and knows which object is posed on which tile.
public class Grid : MonoBehaviour
{
	public GameObject tilePrefab;
	public float angle = 90f;
	public float scale = 1f;
	public int dencity = 10;

	private GridModel model;
	private GridTile[] tiles = new GridTile[0];
	private Hashtable objectTiles = new Hashtable();
	private ArrayList changedTiles = new ArrayList();

	public GridModel Model
	{
		get { return model; }
	}

	public void CreateGrid(GridModel model)
	{
		ClearGrid();
		this.model = model;
		GridLayout layout = GetComponent(typeof(GridLayout)) as GridLayout;
		ITile[] modelTiles = model.GetAllITiles();
		tiles = new GridTile[modelTiles.Length];
		foreach (ITile tileModel in modelTiles)
		{
			Vector3 pos = transform.position + layout.GetOffset(tileModel.IPos, tileModel.JPos, angle, scale);
			GameObject tileObject = Instantiate(tilePrefab, pos, Quaternion.identity) as GameObject;
			tileObject.name = "tile_" + tileModel.Id;
			tileObject.transform.parent = transform;
			GridTile tile = tileObject.GetComponent(typeof(GridTile)) as GridTile;
			tile.SetGrid(this);
			tile.InitValues(pos, angle, scale, dencity, tileModel);
			tile.SetState(0);
			tiles[tileModel.Id] = tile;
		}
	}

	// destroys the tiles, their tile objects and the tile meshes in "TileContainer"
	public void ClearGrid()
	{
		if (tiles.Length > 0)
		{
			ClearGroupStates();
			Transform container = GameObject.Find("TileContainer").transform;
			for (int i = 0; i < container.childCount; i++)
			{
				Destroy(container.GetChild(i).gameObject);
			}
		}
		foreach (GridTile tile in tiles)
		{
			if (tile != null)
			{
				tile.RemoveTileObject();
				Destroy(tile.gameObject);
			}
		}
		tiles = new GridTile[0];
		objectTiles.Clear();
		changedTiles.Clear();
		model = null;
	}

	public GridTile GetTile(int tileId)
	{
		if (tileId < 0 || tileId >= tiles.Length)
		{
			return null;
		}
		return tiles[tileId];
	}

	// the tile whose outline holds the point (x, z)
	public GridTile GetTileAtPoint(Vector3 point)
	{
		foreach (GridTile tile in tiles)
		{
			if (tile.IsPointInTile(point))
			{
				return tile;
			}
		}
		return null;
	}

	public GridTile GetObjectTile(GameObject obj)
	{
		return objectTiles[obj] as GridTile;
	}

	public void ForgetObject(GameObject obj)
	{
		objectTiles.Remove(obj);
	}

	// an object lives on one tile only: posing it on another frees the old one
	public void ObjectPosedToTile(GridTile tile, GameObject obj)
	{
		GridTile oldTile = objectTiles[obj] as GridTile;
		if (oldTile != null && oldTile != tile && oldTile.GetPosedObject() == obj)
		{
			oldTile.RemoveObject();
		}
		objectTiles[obj] = tile;
	}

	public void TileStateChanged(GridTile tile)
	{
		if (tile.GetState() == tile.states[0])
		{
			changedTiles.Remove(tile);
		}
		else if (!changedTiles.Contains(tile))
		{
			changedTiles.Add(tile);
		}
	}

	// puts every highlighted tile back into its first state
	public void ClearGroupStates()
	{
		foreach (GridTile tile in changedTiles.ToArray())
		{
			tile.ClearGroupState();
		}
	}
}
