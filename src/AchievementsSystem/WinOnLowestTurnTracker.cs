/*
 * Records the fewest turns in which a game has been won and maps that number to a level, where
 * lower is better. TurnStarted messages raise a per-game turn counter, GameRestart resets it, and
 * GameWon stores the counter as the new best when it is lower. Only the best is stored. The value
 * 999 is written on first load and stands for "no win yet" in both storage and the score text. The
 * thresholds come from the requirements table and are compared with <=.
 */
using UnityEngine;
using System.Collections;
using NetworkedCombatEngine;
using MessageBrockerSystem;
using System;

namespace AchievementsSystem
{
	public class WinOnLowestTurnTracker : IAchievementTracker
	{
		private const string dataEntryName = "winonturntracker_lowestturn";
		
		private int bronzeRequirement;
		private int silverRequirement;
		private int goldRequirement;
		private int platinumRequirement;
		
		private int numLowestWinTurn;
		/// <summary>
		/// Turns started since the last GameRestart or since construction; not saved.
		/// </summary>
		private int numTurn;

		
		private ITrackerData trackerData;
		
		public WinOnLowestTurnTracker(Achievement achievement, Hashtable requirements, ITrackerData trackerData){
			this.trackerData = trackerData;
			bronzeRequirement = Convert.ToInt32(requirements[Achievement.Level.Bronze]);
			silverRequirement = Convert.ToInt32(requirements[Achievement.Level.Silver]);
			goldRequirement = Convert.ToInt32(requirements[Achievement.Level.Gold]);
			platinumRequirement = Convert.ToInt32(requirements[Achievement.Level.Platinum]);
			
			CreateOrLoadTrackerData();
			// Resetting here makes the counter start from zero whenever a tracker is built.
			numTurn = 0;
			achievement.LevelReached = CalculateCurrentLevel();
		}
		
		public ArrayList GetProcessableMessageTypes(){
			ArrayList returnArray = new ArrayList();
			returnArray.Add(Message.Type.GameRestart);
			returnArray.Add(Message.Type.GameWon);
			returnArray.Add(Message.Type.TurnStarted);
			return returnArray;
		}
		
		public Achievement.Level ProcessMessage(Message msg){
			if(msg.MessageType == Message.Type.TurnStarted){
				numTurn++;
			} else if(msg.MessageType == Message.Type.GameRestart){
				numTurn=0;
			} else if(msg.MessageType == Message.Type.GameWon && numTurn < numLowestWinTurn){
				numLowestWinTurn = numTurn;
				PersistTrackerData();
			}
			return CalculateCurrentLevel();
		}
		
		public string GetCurrentScore(){
			// 999 is the no-win value written on first load, so it is shown as a dash.
			if(numLowestWinTurn == 999)
				return "Fastest win to date: - turns";
			
			return "Fastest win to date: " + numLowestWinTurn.ToString() + " turns";
		}
		
		public string GetNextLevelRequirement(){
			// Names the next threshold with " turns" appended, or an empty string at Platinum.
			switch(CalculateCurrentLevel()){
				case Achievement.Level.NotReached:
					return "Bronze at " + bronzeRequirement.ToString() + " turns";
				case Achievement.Level.Bronze:
					return "Silver at " + silverRequirement.ToString() + " turns";
				case Achievement.Level.Silver:
					return "Gold at " + goldRequirement.ToString() + " turns";
				case Achievement.Level.Gold:
					return "Platinum at " + platinumRequirement.ToString() + " turns";
				case Achievement.Level.Platinum:
					return "";
				default:
					return "";
			}
		}
		
		/// <summary>
		/// Lower is better, so the checks use &lt;= starting from Platinum. With thresholds
		/// 20/15/10/6 (Bronze to Platinum) and a best of 12, Platinum and Gold fail and Silver is
		/// returned. A best of 999 gives NotReached unless a threshold is 999 or more.
		/// </summary>
		private Achievement.Level CalculateCurrentLevel(){
			if(numLowestWinTurn <= platinumRequirement){
				return Achievement.Level.Platinum;
			} else if( numLowestWinTurn <= goldRequirement){
				return Achievement.Level.Gold;
			} else if( numLowestWinTurn <= silverRequirement){
				return Achievement.Level.Silver;
			} else if( numLowestWinTurn <= bronzeRequirement){
				return Achievement.Level.Bronze;
			} else {
				return Achievement.Level.NotReached;
			}
		}
		
		private void CreateOrLoadTrackerData(){
			// A missing entry reads as -1; 999 is then written and used as the starting best.
			numLowestWinTurn = trackerData.GetInt(dataEntryName, -1);
			if(numLowestWinTurn == -1){
				trackerData.SetInt(dataEntryName, 999);
				numLowestWinTurn = 999;
			}
		}
		
		private void PersistTrackerData(){
			trackerData.SetInt(dataEntryName, numLowestWinTurn);
		}
	}
}
