namespace AchievementsSystem
{
	/// <summary>
	/// Storage of the trackers' progress: one int per key.
	/// </summary>
	public interface ITrackerData
	{
		int GetInt(string key, int defaultValue);
		void SetInt(string key, int value);
	}
}
