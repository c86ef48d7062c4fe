namespace MonsterBallModel
{
	/// <summary>
	/// Ball modes, stored as int in the unit.
	/// </summary>
	public enum MonsterBallUnitMode
	{
		Normal = 0,
		White,
		Bazooka,
		Fortress
	}
}
