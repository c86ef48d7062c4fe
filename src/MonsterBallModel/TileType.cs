namespace MonsterBallModel
{
	/// <summary>
	/// Tile types, stored as int in tiles, map XML (tp) and events.
	/// </summary>
	public enum TileType
	{
		Normal = 0,
		Default = Normal,
		Base = 1,
		Obstacle = 2,
		Block = Obstacle,
		Split = 3,
		Clone = 4,
		Bazooka = 5,
		Catapult = 6,
		Fortress = 7,
		Explode = 8,
		ExtraTurn = 9,
		Sickness = 10,
		Secret = 11
	}
}
