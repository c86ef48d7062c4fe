/*
 * Counts how many other players the achievements player has infected and maps the total onto
 * Bronze to Platinum thresholds. The constructor reads the thresholds, loads the stored count, and
 * sets the achievement's starting level. Infection messages go through ProcessMessage, which adds
 * one and saves when the sender is the achievements player and the infected object is a different
 * player. GameRestart is accepted but leaves the count as it is. The score and next-requirement
 * texts read the same count and thresholds.
 */
using UnityEngine;
using System.Collections;
using NetworkedCombatEngine;
using MessageBrockerSystem;
using System;

namespace AchievementsSystem
{
	public class InfectionTracker : IAchievementTracker
	{
		/// <summary>
		/// Key under which the infection total is stored.
		/// </summary>
		private const string dataEntryName = "infectiontracker_infections";
		
		private int bronzeRequirement;
		private int silverRequirement;
		private int goldRequirement;
		private int platinumRequirement;
		
		private int numInfected;
		
		private ITrackerData trackerData;
		
		public InfectionTracker(Achievement achievement, Hashtable requirements, ITrackerData trackerData){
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
			returnArray.Add(Message.Type.Infection);
			// ProcessMessage has no branch for GameRestart, so such a message only returns the
			// current level.
			returnArray.Add(Message.Type.GameRestart);
			return returnArray;
		}
		
		public Achievement.Level ProcessMessage(Message msg){
			if(msg.MessageType == Message.Type.Infection){
				// Expects a Player both as sender and as message object; a message counts only
				// when the sender is the achievements player and the object is another player.
				if(((Player)(msg.Sender)) == Achievement.achievementsPlayer && ((Player)(msg.Sender)) != ((Player)(msg.MessageObject)) ){
					numInfected++;
					// Saved on every counted infection so the stored total matches memory.
					PersistTrackerData();
				}
			}
			return CalculateCurrentLevel();
		}
		
		public string GetCurrentScore(){
			return "Infected enemies: " + numInfected.ToString();
		}
		
		public string GetNextLevelRequirement(){
			// Names the next threshold above the current level, or an empty string at Platinum.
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
		/// Checked from the top threshold down; with thresholds 3/10/25/100, 10 infections fail
		/// Platinum and Gold and meet Silver, since 10 &gt;= 10.
		/// </summary>
		private Achievement.Level CalculateCurrentLevel(){
			if(numInfected >= platinumRequirement){
				return Achievement.Level.Platinum;
			} else if( numInfected >= goldRequirement){
				return Achievement.Level.Gold;
			} else if( numInfected >= silverRequirement){
				return Achievement.Level.Silver;
			} else if( numInfected >= bronzeRequirement){
				return Achievement.Level.Bronze;
			} else {
				return Achievement.Level.NotReached;
			}
		}
		
		private void CreateOrLoadTrackerData(){
			// -1 marks a missing entry; the count then starts at 0 and the key is created.
			numInfected = trackerData.GetInt(dataEntryName, -1);
			if(numInfected == -1){
				trackerData.SetInt(dataEntryName, 0);
				numInfected = 0;
			}
		}
		
		private void PersistTrackerData(){
			trackerData.SetInt(dataEntryName, numInfected);
		}
	}
}
