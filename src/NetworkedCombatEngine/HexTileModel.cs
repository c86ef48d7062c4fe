namespace NetworkedCombatEngine
{
	/// <summary>
	/// A tile of a hex grid (rows shifted by half a tile on odd rows).
	/// </summary>
	public class HexTileModel : TileModel
	{
		public HexTileModel()
		{
		}
	}
}
