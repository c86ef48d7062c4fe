/*
 * Keeps the smallest "count" value seen in GameWon messages, stored across runs, and maps it to a
 * level where lower is better. The constructor reads the four thresholds, loads the stored
 * minimum, and sets the achievement's starting level. ProcessMessage replaces and saves the
 * minimum when a win reports a lower count, then returns the level. The value 999 is written on
 * first load and stands for "no win yet" in the score text.
 */
using UnityEngine;
using System.Collections;
using NetworkedCombatEngine;
using MessageBrockerSystem;
using System;

namespace AchievementsSystem
{
	public class WinWithLowestBallsLeft : IAchievementTracker
	{
		/// <summary>
		/// Key under which the lowest remaining-ball count is stored.
		/// </summary>
		private const string dataEntryName = "winwinlowestballslefttracker_lowestnumballs";
		
		private int bronzeRequirement;
		private int silverRequirement;
		private int goldRequirement;
		private int platinumRequirement;
		
		private int numLowestBallsLeft;

		
		private ITrackerData trackerData;
		
		public WinWithLowestBallsLeft(Achievement achievement, Hashtable requirements, ITrackerData trackerData){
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
			if(msg.MessageType == Message.Type.GameWon){
				// The message object must be a Hashtable whose "count" entry is a boxed int,
				// because an unboxing cast needs the exact type.
				int ballsLeft = (int)(((Hashtable)msg.MessageObject)["count"]);
				// Only a strictly lower count replaces the stored one. With 4 stored, a win with 2
				// saves 2, while a win with 4 writes nothing.
				if(ballsLeft < numLowestBallsLeft){
					numLowestBallsLeft = ballsLeft;
					PersistTrackerData();
				}
			}
			return CalculateCurrentLevel();
		}
		
		public string GetCurrentScore(){
			// 999 is the no-win value set on first load, so it is shown as a dash.
			if(numLowestBallsLeft == 999)
				return "Least number of balls left: -";
			
			return "Least number of balls left: " + numLowestBallsLeft.ToString();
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
		
		/// <summary>
		/// Lower is better, so the checks use &lt;= starting from Platinum. With thresholds 5/3/2/1
		/// (Bronze to Platinum) and a minimum of 2, Platinum fails and Gold is returned.
		/// </summary>
		private Achievement.Level CalculateCurrentLevel(){
			if(numLowestBallsLeft <= platinumRequirement){
				return Achievement.Level.Platinum;
			} else if( numLowestBallsLeft <= goldRequirement){
				return Achievement.Level.Gold;
			} else if( numLowestBallsLeft <= silverRequirement){
				return Achievement.Level.Silver;
			} else if( numLowestBallsLeft <= bronzeRequirement){
				return Achievement.Level.Bronze;
			} else {
				return Achievement.Level.NotReached;
			}
		}
		
		private void CreateOrLoadTrackerData(){
			// A missing entry reads as -1; 999 is then written and used as the starting minimum.
			numLowestBallsLeft = trackerData.GetInt(dataEntryName, -1);
			if(numLowestBallsLeft == -1){
				trackerData.SetInt(dataEntryName, 999);
				numLowestBallsLeft = 999;
			}
		}
		
		private void PersistTrackerData(){
			trackerData.SetInt(dataEntryName, numLowestBallsLeft);
		}
	}
}
