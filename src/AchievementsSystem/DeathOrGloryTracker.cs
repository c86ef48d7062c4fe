/*
 * Counts kills of type RuptureBiggerBall made by the achievements player and maps the running
 * total to a Bronze to Platinum level. The constructor reads the four thresholds from the
 * requirements table, loads the stored count through ITrackerData, and sets the achievement's
 * starting level. Each later Kill message goes through ProcessMessage. When the kill matches, it
 * raises and saves the count, and it always returns the level recomputed from that count.
 * GetCurrentScore and GetNextLevelRequirement format the same count and thresholds as text.
 */
using UnityEngine;
using System.Collections;
using NetworkedCombatEngine;
using MessageBrockerSystem;
using System;

namespace AchievementsSystem
{
	public class DeathOrGloryTracker : IAchievementTracker
	{
		/// <summary>
		/// Key under which the kill count is stored in the tracker data.
		/// </summary>
		private const string dataEntryName = "deathorglorytracker_kills";
		
		private int bronzeRequirement;
		private int silverRequirement;
		private int goldRequirement;
		private int platinumRequirement;
		
		private int numKills;
		
		private ITrackerData trackerData;
		
		/// <summary>
		/// Each level key should be present in requirements; a missing entry reads as null, which
		/// Convert.ToInt32 turns into 0, so that level counts as reached from the start.
		/// </summary>
		public DeathOrGloryTracker(Achievement achievement, Hashtable requirements, ITrackerData trackerData){
			this.trackerData = trackerData;
			bronzeRequirement = Convert.ToInt32(requirements[Achievement.Level.Bronze]);
			silverRequirement = Convert.ToInt32(requirements[Achievement.Level.Silver]);
			goldRequirement = Convert.ToInt32(requirements[Achievement.Level.Gold]);
			platinumRequirement = Convert.ToInt32(requirements[Achievement.Level.Platinum]);
			
			// Loading has to come before the level calculation so the starting level reflects
			// saved progress.
			CreateOrLoadTrackerData();
			achievement.LevelReached = CalculateCurrentLevel();
		}
		
		public ArrayList GetProcessableMessageTypes(){
			ArrayList returnArray = new ArrayList();
			returnArray.Add(Message.Type.Kill);
			return returnArray;
		}
		
		public Achievement.Level ProcessMessage(Message msg){
			if(msg.MessageType == Message.Type.Kill){
				// Expects a Kill message to carry a KillType as its object and a Player as sender;
				// other kill types, or kills by other players, leave the count unchanged.
				if((KillType)(msg.MessageObject) == KillType.RuptureBiggerBall && ((Player)(msg.Sender)) == Achievement.achievementsPlayer){
					numKills++;
					// Saved after every increment, so the stored value never lags behind the
					// in-memory count.
					PersistTrackerData();
				}
			}
			// The level is returned for every message, whether or not the count changed.
			return CalculateCurrentLevel();
		}
		
		public string GetCurrentScore(){
			return "Enemies ruptured: " + numKills.ToString();
		}
		
		/// <summary>
		/// Names the threshold one step above the current level; Platinum and any other level give
		/// an empty string.
		/// </summary>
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
		
		/// <summary>
		/// Checks from the highest threshold down, and the first one met wins; with thresholds
		/// 5/10/20/50 and 12 kills, Platinum and Gold fail and Silver is returned. This relies on
		/// the thresholds rising from Bronze to Platinum.
		/// </summary>
		private Achievement.Level CalculateCurrentLevel(){
			if(numKills >= platinumRequirement){
				return Achievement.Level.Platinum;
			} else if( numKills >= goldRequirement){
				return Achievement.Level.Gold;
			} else if( numKills >= silverRequirement){
				return Achievement.Level.Silver;
			} else if( numKills >= bronzeRequirement){
				return Achievement.Level.Bronze;
			} else {
				return Achievement.Level.NotReached;
			}
		}
		
		/// <summary>
		/// A stored value of -1 marks a missing entry; 0 is then written so the key exists from the
		/// first run.
		/// </summary>
		private void CreateOrLoadTrackerData(){
			numKills = trackerData.GetInt(dataEntryName, -1);
			if(numKills == -1){
				trackerData.SetInt(dataEntryName, 0);
				numKills = 0;
			}
		}
		
		private void PersistTrackerData(){
			trackerData.SetInt(dataEntryName, numKills);
		}
	}
}
