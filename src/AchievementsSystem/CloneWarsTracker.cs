/*
 * Counts DoubleCloneKill messages sent by the achievements player, persisting the count through
 * ITrackerData under its own key and deriving a level from four thresholds. Construction loads or
 * creates the count and sets the owning Achievement's level; each matching message increments,
 * saves and returns the recomputed level.
 */
using System;
using System.Collections;
using MessageBrockerSystem;
using NetworkedCombatEngine.Common;

namespace AchievementsSystem
{
	public class CloneWarsTracker : IAchievementTracker
	{
		const String dataEntryName = "clonewarstracker_kills";
		int bronzeRequirement = 0;
		int silverRequirement = 0;
		int goldRequirement = 0;
		int platinumRequirement = 0;
		private int numKills = 0;
		private ITrackerData trackerData;

		public CloneWarsTracker (Achievement achievement, Hashtable requirements, ITrackerData trackerData)
		{
			this.trackerData = trackerData;
			this.bronzeRequirement = Convert.ToInt32(requirements[Achievement.Level.Bronze]);
			this.silverRequirement = Convert.ToInt32(requirements[Achievement.Level.Silver]);
			this.goldRequirement = Convert.ToInt32(requirements[Achievement.Level.Gold]);
			this.platinumRequirement = Convert.ToInt32(requirements[Achievement.Level.Platinum]);
			CreateOrLoadTrackerData();
			achievement.LevelReached = CalculateCurrentLevel();
		}

		public ArrayList GetProcessableMessageTypes() {
			ArrayList messageTypes = new ArrayList();
			// Only this type is requested from the broker; ProcessMessage still checks it before
			// casting.
			messageTypes.Add(MessageType.DO_NOT_PERSIST_KILL);
			return messageTypes;
		}
		
		public Achievement.Level ProcessMessage(Message msg) {
			if(msg.MessageType == MessageType.DO_NOT_PERSIST_KILL) {
				// Other kill types, and kills whose sender is not achievementsPlayer, return the
				// current level without counting.
				if((KillType) msg.MessageObject == KillType.DoubleCloneKill && (NetworkedCombatEngine.Player) msg.Sender == Achievement.achievementsPlayer) {
					numKills++;
					PersistTrackerData();
				}
			}
			return CalculateCurrentLevel();
		}
		
		public String GetCurrentScore() {
			return "Clone kills: " + numKills;
		}

		public String GetNextLevelRequirement() {
			switch(CalculateCurrentLevel()) {
				case Achievement.Level.NotReached: return "Bronze at " + bronzeRequirement;
				case Achievement.Level.Bronze: return "Silver at " + silverRequirement;
				case Achievement.Level.Silver: return "Gold at " + goldRequirement;
				case Achievement.Level.Gold: return "Platinum at " + platinumRequirement;
				case Achievement.Level.Platinum: return "";
				default: return "";
			}
		}

		/// <summary>
		/// With 1/6/10/14, zero kills give NotReached and 'Bronze at 1'; one kill reaches Bronze,
		/// and 14 or more give Platinum, where the next requirement is an empty string.
		/// </summary>
		private Achievement.Level  CalculateCurrentLevel() {
			if(numKills >= platinumRequirement) return Achievement.Level.Platinum;
			if(numKills >= goldRequirement) return Achievement.Level.Gold;
			if(numKills >= silverRequirement) return Achievement.Level.Silver;
			if(numKills >= bronzeRequirement) return Achievement.Level.Bronze;
			return Achievement.Level.NotReached;
		}

		private void  CreateOrLoadTrackerData() {
			// A value of -1, whether absent or actually stored, resets the count to 0 and writes 0
			// back.
			numKills = trackerData.GetInt(dataEntryName,-1);
			if(numKills == -1) {
				trackerData.SetInt(dataEntryName, 0);
				numKills = 0;
			}
		}

		private void  PersistTrackerData() {
			trackerData.SetInt(dataEntryName, numKills);
		}
	}
}
