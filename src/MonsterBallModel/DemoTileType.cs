namespace MonsterBallModel
{
	/// <summary>
	/// The tile types a secret tile can reveal in the demo (same numbers as TileType).
	/// </summary>
	public enum DemoTileType
	{
		Split = TileType.Split,
		Clone = TileType.Clone,
		Bazooka = TileType.Bazooka,
		Catapult = TileType.Catapult,
		Sickness = TileType.Sickness
	}
}
