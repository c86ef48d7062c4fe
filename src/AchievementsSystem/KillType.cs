namespace AchievementsSystem
{
	/// <summary>
	/// Kind of kill sent with the kill message (6). 0 is eating an enemy ball.
	/// </summary>
	public enum KillType
	{
		EatSmallerBall = 0,
		Normal = EatSmallerBall,
		EatPhantomBall,
		RuptureBiggerBall,
		DoubleCloneKill,
		Bazooka,
		MissileKill
	}
}
