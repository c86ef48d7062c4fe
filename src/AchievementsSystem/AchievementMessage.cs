namespace AchievementsSystem
{
	/// <summary>
	/// Message types of the "AchievementReachedMessages" queue.
	/// </summary>
	public enum AchievementMessage
	{
		AchievementReached = 10
	}
}
