using System.Collections;
using MessageBrockerSystem;

namespace AchievementsSystem
{
	/// <summary>
	/// Counts the game messages of one achievement and tells the level reached.
	/// Implementations take (Achievement, Hashtable requirements, ITrackerData) in their constructor.
	/// </summary>
	public interface IAchievementTracker
	{
		ArrayList GetProcessableMessageTypes();
		Achievement.Level ProcessMessage(Message msg);
		string GetCurrentScore();
		string GetNextLevelRequirement();
	}
}
