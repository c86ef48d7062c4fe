using UnityEngine;

namespace AchievementsSystem
{
	/// <summary>
	/// Keeps the achievements' progress in the PlayerPrefs.
	/// </summary>
	public class PlayerPrefsTracker : ITrackerData
	{
		public PlayerPrefsTracker()
		{
		}

		public int GetInt(string key, int defaultValue)
		{
			return PlayerPrefs.GetInt(key, defaultValue);
		}

		public void SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}
	}
}
