using UnityEngine;

// Places tile (i, j) of a grid relative to the grid's origin.
public abstract class GridLayout : MonoBehaviour
{
	public abstract Vector3 GetOffset(int i, int j, float angle, float scale);
}
