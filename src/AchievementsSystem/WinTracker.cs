/*
 * Counts every GameWon message as a win, stores the total, and maps it to Bronze through Platinum
 * using thresholds from the requirements table. The constructor reads the thresholds, loads the
 * saved total, and sets the achievement's starting level. ProcessMessage adds one and saves for
 * each GameWon, without checking the sender or the payload, and returns the recomputed level. The
 * score and next-requirement texts come from the same count.
 */
using UnityEngine;
using System.Collections;
using NetworkedCombatEngine;
using MessageBrockerSystem;
using System;

namespace AchievementsSystem
{
	public class WinTracker : IAchievementTracker
	{
		/// <summary>
		/// Key under which the total win count is stored.
		/// </summary>
		private const string dataEntryName = "wintracker_wins";
		
		private int bronzeRequirement;
		private int silverRequirement;
		private int goldRequirement;
		private int platinumRequirement;
		
		private int numWins;
		
		private ITrackerData trackerData;
		
		public WinTracker(Achievement achievement, Hashtable requirements, ITrackerData trackerData){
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
			returnArray.Add(Message.Type.GameWon);
			return returnArray;
		}
		
		public Achievement.Level ProcessMessage(Message msg){
			// Every GameWon counts, whoever sent it.
			if(msg.MessageType == Message.Type.GameWon){
				numWins++;
				PersistTrackerData();
			}
			return CalculateCurrentLevel();
		}
		
		public string GetCurrentScore(){
			return "Wins to date: " + numWins.ToString();
		}
		
		public string GetNextLevelRequirement(){
			// Names the next threshold with " wins" appended, or an empty string at Platinum.
			switch(CalculateCurrentLevel()){
				case Achievement.Level.NotReached:
					return "Bronze at " + bronzeRequirement.ToString() + " wins";
				case Achievement.Level.Bronze:
					return "Silver at " + silverRequirement.ToString() + " wins";
				case Achievement.Level.Silver:
					return "Gold at " + goldRequirement.ToString() + " wins";
				case Achievement.Level.Gold:
					return "Platinum at " + platinumRequirement.ToString() + " wins";
				case Achievement.Level.Platinum:
					return "";
				default:
					return "";
			}
		}
		
		/// <summary>
		/// Checked from Platinum down; with thresholds 1/10/50/100 and 10 wins, the result is
		/// Silver, since 10 &gt;= 10.
		/// </summary>
		private Achievement.Level CalculateCurrentLevel(){
			if(numWins >= platinumRequirement){
				return Achievement.Level.Platinum;
			} else if( numWins >= goldRequirement){
				return Achievement.Level.Gold;
			} else if( numWins >= silverRequirement){
				return Achievement.Level.Silver;
			} else if( numWins >= bronzeRequirement){
				return Achievement.Level.Bronze;
			} else {
				return Achievement.Level.NotReached;
			}
		}
		
		private void CreateOrLoadTrackerData(){
			// -1 marks a missing entry; the total starts at 0 and the key is written.
			numWins = trackerData.GetInt(dataEntryName, -1);
			if(numWins == -1){
				trackerData.SetInt(dataEntryName, 0);
				numWins = 0;
			}
		}
		
		private void PersistTrackerData(){
			trackerData.SetInt(dataEntryName, numWins);
		}
	}
}
