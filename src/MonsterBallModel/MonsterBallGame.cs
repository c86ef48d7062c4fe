namespace MonsterBallModel
{
	/// <summary>
	/// Game modes: annihilation and base capturing.
	/// </summary>
	public enum MonsterBallGame
	{
		Simple = 0,
		BaseCapturing = 1
	}
}
