/*
 * Counts games won without the player eating a smaller ball and maps that count to one of four
 * achievement levels. The constructor reads the thresholds, loads or creates the saved win count
 * through ITrackerData and sets the achievement's starting level. ProcessMessage depends on
 * GameRestart, Kill and GameWon arriving in game order. A restart clears an in-memory eaten flag,
 * an EatSmallerBall kill sets it, and a win raises and saves the count only while the flag is
 * clear.
 */
using System;
using System.Collections;
using MessageBrockerSystem;
using NetworkedCombatEngine.Common;

namespace AchievementsSystem
{
	public class WinWithoutEatTracker : IAchievementTracker
	{
		const string dataEntryName = "winwithouteattracker_wins";
		int bronzeRequirement;
		int silverRequirement;
		int goldRequirement;
		int platinumRequirement;
		int numWins;
		/// <summary>
		/// Kept only in memory and never saved, so it starts false for each new tracker. Once an
		/// EatSmallerBall kill sets it, it stays set until the next GameRestart, and every win in
		/// between goes uncounted.
		/// </summary>
		bool hasEaten = false;
		ITrackerData trackerData;

		public WinWithoutEatTracker(Achievement achievement, Hashtable requirements, ITrackerData trackerData)
		{			
			this.trackerData = trackerData;

			// retrieve requirements from hash passed in...
			bronzeRequirement = Convert.ToInt32(requirements[Achievement.Level.Bronze]);
			silverRequirement = Convert.ToInt32(requirements[Achievement.Level.Silver]);
			goldRequirement = Convert.ToInt32(requirements[Achievement.Level.Gold]);
			platinumRequirement = Convert.ToInt32(requirements[Achievement.Level.Platinum]);

			CreateOrLoadTrackerData();
			
			achievement.LevelReached = CalculateCurrentLevel();
		}

		//=======================================================================

		public ArrayList GetProcessableMessageTypes()
		{
			// declare that this tracker can process a given number of messages...
			ArrayList messageTypes = new ArrayList();
			
			// counts a win
			messageTypes.Add(Message.Type.GameWon);
				
			// resets the eaten state
			messageTypes.Add(Message.Type.GameRestart);
			
			// marks the player as eaten
			messageTypes.Add(Message.Type.Kill);
				
			return messageTypes;
		}

		//=======================================================================
		
		public Achievement.Level ProcessMessage(Message msg)
		{
			if (msg.MessageType == Message.Type.GameWon)
			{
				// Example: restart, EatSmallerBall kill, win leaves the count unchanged; restart,
				// win takes it from n to n+1 and saves it at once.
				if (!hasEaten)
				{
					numWins += 1;
					PersistTrackerData();
				}				
			}
			else if (msg.MessageType == Message.Type.GameRestart)
			{
				hasEaten = false;
			}
			else if (msg.MessageType == Message.Type.Kill)
			{
				// The Kill payload is cast straight to KillType, so it must be a boxed KillType;
				// other kill types leave the flag as it is.
				if ((KillType)msg.MessageObject == KillType.EatSmallerBall)
				{
					hasEaten = true;
				}
			}			
						
			return CalculateCurrentLevel();
		}

		//=======================================================================
		
		public string GetCurrentScore()
		{
			return "Wins to date: " + numWins.ToString();
		}

		//=======================================================================
		
		public string GetNextLevelRequirement()
		{			
			// Names the threshold of the level above the current one; Platinum has none above it,
			// so an empty string comes back.
			switch(CalculateCurrentLevel())
			{
				case Achievement.Level.NotReached:
				{
					return "Bronze at " + bronzeRequirement.ToString() + " wins";
				}
				
				case Achievement.Level.Bronze:
				{
					return "Silver at " + silverRequirement.ToString() + " wins";
				}
				
				case Achievement.Level.Silver:
				{
					return "Gold at " + goldRequirement.ToString() + " wins";
				}
				case Achievement.Level.Gold:
				{
					return "Platinum at " + platinumRequirement.ToString() + " wins";
				}
				
				case Achievement.Level.Platinum:
				{
					return "";
				}
				
				default:
				{
					return "";
				}
			}
		}

		//=======================================================================

		Achievement.Level CalculateCurrentLevel()
		{
			// The highest threshold is tested first; with thresholds 1, 5, 10 and 20 and 7 wins,
			// Silver is returned.
			if (numWins >= platinumRequirement)
			{
				return Achievement.Level.Platinum;
			}
			else if (numWins >= goldRequirement)
			{
				return Achievement.Level.Gold;
			}
			else if (numWins >= silverRequirement)
			{
				return Achievement.Level.Silver;
			}
			else if (numWins >= bronzeRequirement)
			{
				return Achievement.Level.Bronze;
			}
			
			return Achievement.Level.NotReached;	
		}

		//=======================================================================

		void CreateOrLoadTrackerData()
		{
			// load wins
			numWins = trackerData.GetInt(dataEntryName, -1);
				
			// A missing entry reads as -1 and is replaced by a stored 0.
			if (numWins == -1)
			{
				trackerData.SetInt(dataEntryName, 0);
				numWins = 0;
			}
		}

		//=======================================================================

		void PersistTrackerData()
		{
			trackerData.SetInt(dataEntryName, numWins);	
		}		

		//=======================================================================

	}
}
