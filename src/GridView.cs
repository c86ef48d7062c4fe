/*
 * Keeps the objects on a grid's tiles in step with the tile model. Each tile type indexes
 * typePrefabs, and a tile's object is replaced only when its current object id differs from that
 * index. SetGrid must run before any update, because grid is used without a null check.
 */
using System;
using UnityEngine;

using MonsterBallModel;
using NetworkedCombatEngine.Common;

public class GridView : MonoBehaviour
{
    public GameObject[] typePrefabs;
    private Grid grid;
    private BallsGameView gameView;

    private void Start()
    {
        gameView = UnityEngine.Object.FindObjectOfType(typeof(BallsGameView)) as BallsGameView;
    }

    private void SetGrid(Grid grid)
    {
        this.grid = grid;
    }

    /// <summary>
    /// Secret tiles are skipped, and so are tiles whose current object carries the DontUpdateTag
    /// tag.
    /// </summary>
    private void UpdateTileObjects()
    {
        ITile[] tiles = grid.Model.GetAllITiles();

        foreach (ITile iTile in tiles)
        {
            MBTileModel tile = iTile as MBTileModel;

            if (!tile.Secret)
            {
                GameObject obj = grid.GetTile(tile.Id).GetTileObject();
                if (obj == null || obj.tag != BallsGameView.DontUpdateTag)
                {
                    UpdateTileObject(tile);
                }
            }
        }
    }
	
	public void UpdateTileObject(MBTileModel tile)
	{
		SetTileObject(tile, (int)(tile.Type));
	}

    public void UpdateTileObjectToSpecified(MBTileModel tile, TileType t)
    {
        SetTileObject(tile, (int)t);
    }

    private void SetTileObject(MBTileModel tile, int typeId)
    {
        //turn away the flags on base tiles for cleaner look
        if (typeId < typePrefabs.Length)
        {
            GameObject typePrefab = typePrefabs[typeId];
            GridTile gridTile = grid.GetTile(tile.Id);

            if (typePrefab != null)
            {
                if (gridTile.GetTileObjectId() != typeId)
                {
                    // Tiles face 90 degrees by default, and red non-base tiles face 270 so they
                    // point the opposite way.
                    float direction = 90;
                    if(tile.Type != TileType.Base && tile.Tag == "red") direction = 270;
                    gridTile.SetTileObject(typeId, typePrefab, 0.3f, direction);

                    // The sound plays only once the view has started, so building the initial
                    // board stays silent.
                    if (tile.Type == TileType.Secret && gameView.Started)
                    {
                        Sounds.Instance.PlaySecretAppears();
                    }
                }
            }
            else
            {
                gridTile.RemoveTileObject();
            }
        }
    }
}
