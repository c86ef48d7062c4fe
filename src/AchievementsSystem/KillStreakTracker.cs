/*
 * Tracks the longest run of kills the achievements player makes without a break and maps it to a
 * level. The current streak lives only in memory, and only the longest streak is stored. A Kill by
 * the player extends the streak. A Kill by anyone else, a Death, or a GameRestart closes it: a
 * longer streak becomes the new best and is saved, and the streak goes back to zero. The level,
 * score and next-requirement text all use the stored best, so a running streak counts only once it
 * ends.
 */
using UnityEngine;
using System.Collections;
using NetworkedCombatEngine;
using MessageBrockerSystem;
using System;

namespace AchievementsSystem
{
	public class KillStreakTracker : IAchievementTracker
	{
		private const string dataEntryName = "killstreaktracker_longestkillstreak";
		
		private int bronzeRequirement;
		private int silverRequirement;
		private int goldRequirement;
		private int platinumRequirement;
		
		/// <summary>
		/// Held in memory only; it starts at 0 for each new tracker and is never saved.
		/// </summary>
		private int numCurrentKillStreak;
		private int numLongestStreak;
		
		private ITrackerData trackerData;
		
		public KillStreakTracker(Achievement achievement, Hashtable requirements, ITrackerData trackerData){
			this.trackerData = trackerData;
			bronzeRequirement = Convert.ToInt32(requirements[Achievement.Level.Bronze]);
			silverRequirement = Convert.ToInt32(requirements[Achievement.Level.Silver]);
			goldRequirement = Convert.ToInt32(requirements[Achievement.Level.Gold]);
			platinumRequirement = Convert.ToInt32(requirements[Achievement.Level.Platinum]);
			
			CreateOrLoadTrackerData();
			achievement.LevelReached = CalculateCurrentLevel();
		}
		
		public ArrayList GetProcessableMessageTypes(){
			ArrayList returnArray = new ArrayList();
			returnArray.Add(Message.Type.Kill);
			returnArray.Add(Message.Type.Death);
			returnArray.Add(Message.Type.GameRestart);
			return returnArray;
		}
		
		public Achievement.Level ProcessMessage(Message msg){
			if(msg.MessageType == Message.Type.Kill){
				if((Player)(msg.Sender) == Achievement.achievementsPlayer){
					// This only grows the streak; the best is not updated until the streak ends.
					numCurrentKillStreak++;
				} else {
					if(numCurrentKillStreak > numLongestStreak){
						numLongestStreak = numCurrentKillStreak;
						PersistTrackerData();
					}
					numCurrentKillStreak = 0;
				}
			} else if(msg.MessageType == Message.Type.Death){
				if(numCurrentKillStreak > numLongestStreak){
					numLongestStreak = numCurrentKillStreak;
					PersistTrackerData();
				}
				numCurrentKillStreak = 0;
			} else if(msg.MessageType == Message.Type.GameRestart){
				if(numCurrentKillStreak > numLongestStreak){
					numLongestStreak = numCurrentKillStreak;
					PersistTrackerData();
				}
				numCurrentKillStreak = 0;
			}
			// The level is returned for every message, so callers see the effect of a streak only
			// after it closes.
			return CalculateCurrentLevel();
		}
		
		public string GetCurrentScore(){
			return "Longest kill streak: " + numLongestStreak.ToString();
		}
		
		public string GetNextLevelRequirement(){
			switch(CalculateCurrentLevel()){
				case Achievement.Level.NotReached:
					return "Bronze at " + bronzeRequirement.ToString();
				case Achievement.Level.Bronze:
					return "Silver at " + silverRequirement.ToString();
				case Achievement.Level.Silver:
					return "Gold at " + goldRequirement.ToString();
				case Achievement.Level.Gold:
					return "Platinum at " + platinumRequirement.ToString();
				case Achievement.Level.Platinum:
					return "";
				default:
					return "";
			}
		}
		
		private Achievement.Level CalculateCurrentLevel(){
			// Uses the stored best streak, not the running one; with thresholds 2/5/10/20 and a
			// best of 5, the result is Silver.
			if(numLongestStreak >= platinumRequirement){
				return Achievement.Level.Platinum;
			} else if( numLongestStreak >= goldRequirement){
				return Achievement.Level.Gold;
			} else if( numLongestStreak >= silverRequirement){
				return Achievement.Level.Silver;
			} else if( numLongestStreak >= bronzeRequirement){
				return Achievement.Level.Bronze;
			} else {
				return Achievement.Level.NotReached;
			}
		}
		
		private void CreateOrLoadTrackerData(){
			// A missing entry reads as -1; the best is then set to 0 and written.
			numLongestStreak = trackerData.GetInt(dataEntryName, -1);
			if(numLongestStreak == -1){
				trackerData.SetInt(dataEntryName, 0);
				numLongestStreak = 0;
				numCurrentKillStreak = 0;
			}
		}
		
		private void PersistTrackerData(){
			trackerData.SetInt(dataEntryName, numLongestStreak);
		}
	}
}
