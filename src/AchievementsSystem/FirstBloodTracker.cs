/*
 * Records which AI difficulties the player has beaten and turns that into a level. It keeps four
 * 0/1 flags, each stored under its own key. Beating Easy, Medium or Hard sets the Bronze, Silver
 * or Gold flag, and once all three are set the Platinum flag is set too. The constructor loads the
 * flags and sets the achievement's starting level; the requirements table plays no part.
 * ProcessMessage handles GameWon, saves all four flags, and returns the level of the highest flag
 * set.
 */
using UnityEngine;
using System.Collections;
using NetworkedCombatEngine;
using MessageBrockerSystem;
using System;

namespace AchievementsSystem
{
	public class FirstBloodTracker : IAchievementTracker
	{
		private const string dataEntryNamePrefix = "firstbloodtracker_";
		
		/// <summary>
		/// Each flag holds 1 once earned and 0 before that.
		/// </summary>
		private int bronzeWin;
		private int silverWin;
		private int goldWin;
		private int platinumWin;
		
		private ITrackerData trackerData;
		
		/// <summary>
		/// requirements is not read; levels depend only on which difficulties have been beaten.
		/// </summary>
		public FirstBloodTracker(Achievement achievement, Hashtable requirements, ITrackerData trackerData){
			this.trackerData = trackerData;
			CreateOrLoadTrackerData();
			achievement.LevelReached = CalculateCurrentLevel();
		}
		
		public ArrayList GetProcessableMessageTypes(){
			ArrayList returnArray = new ArrayList();
			returnArray.Add(Message.Type.GameWon);
			return returnArray;
		}
		
		public Achievement.Level ProcessMessage(Message msg){
			if(msg.MessageType == Message.Type.GameWon){
				// The message object must be a Hashtable whose "aidiff" entry is an AIDifficulty.
				// At most one flag changes per win. A second Easy win with bronzeWin already 1
				// fails here and also fails the Medium and Hard tests, so nothing changes.
				if(bronzeWin != 1 && (AIDifficulty)(((Hashtable)msg.MessageObject)["aidiff"]) == AIDifficulty.Easy){
					bronzeWin = 1;
				} else if(silverWin != 1 && (AIDifficulty)(((Hashtable)msg.MessageObject)["aidiff"]) == AIDifficulty.Medium){
					silverWin = 1;
				} else if (goldWin != 1 && (AIDifficulty)(((Hashtable)msg.MessageObject)["aidiff"]) == AIDifficulty.Hard){
					goldWin = 1;
				}
				
				// Platinum needs all three wins, in any order.
				if(bronzeWin == 1 && silverWin == 1 && goldWin == 1 && platinumWin != 1){
					platinumWin = 1;
				}
				// All four flags are written on every GameWon, changed or not.
				PersistTrackerData();
			}
			
			return CalculateCurrentLevel();
		}
		
		public string GetCurrentScore(){
			// Always empty, since this tracker keeps no count to show.
			return "";
		}
		
		/// <summary>
		/// The "\n" and spaces inside these texts split each message over two lines and indent the
		/// second line.
		/// </summary>
		public string GetNextLevelRequirement(){
			switch(CalculateCurrentLevel()){
				case Achievement.Level.NotReached:
					return "Bronze when easy AI\n              is beaten.";
				case Achievement.Level.Bronze:
					return "Silver when medium AI\n              is beaten.";
				case Achievement.Level.Silver:
					return "Gold when hard AI is beaten.";
				case Achievement.Level.Gold:
					return "Platinum when you've beaten\n              all AI levels.";
				case Achievement.Level.Platinum:
					return "";
				default:
					return "";
			}
		}
		
		/// <summary>
		/// The level follows the highest flag set, whatever the lower ones hold; beating only Hard
		/// gives Gold.
		/// </summary>
		private Achievement.Level CalculateCurrentLevel(){
			if(platinumWin == 1){
				return Achievement.Level.Platinum;
			} else if( goldWin == 1){
				return Achievement.Level.Gold;
			} else if( silverWin == 1){
				return Achievement.Level.Silver;
			} else if( bronzeWin == 1){
				return Achievement.Level.Bronze;
			} else {
				return Achievement.Level.NotReached;
			}
		}
		
		/// <summary>
		/// Missing keys read as 0, so a first run starts with no wins, and nothing is written until
		/// a GameWon arrives.
		/// </summary>
		private void CreateOrLoadTrackerData(){
			bronzeWin = trackerData.GetInt(dataEntryNamePrefix + "bronze", 0);
			silverWin = trackerData.GetInt(dataEntryNamePrefix + "silver", 0);
			goldWin = trackerData.GetInt(dataEntryNamePrefix + "gold", 0);
			platinumWin = trackerData.GetInt(dataEntryNamePrefix + "platinum", 0);
		}
		
		private void PersistTrackerData(){
			trackerData.SetInt(dataEntryNamePrefix + "bronze", bronzeWin);
			trackerData.SetInt(dataEntryNamePrefix + "silver", silverWin);
			trackerData.SetInt(dataEntryNamePrefix + "gold", goldWin);
			trackerData.SetInt(dataEntryNamePrefix + "platinum", platinumWin);
		}
	}
}
