/*
 * Keeps the largest ball count reported by any GameWon message and maps it to one of four
 * achievement levels. The constructor reads the four thresholds from the requirements table, loads
 * or creates the saved best count through ITrackerData, then sets the achievement's starting
 * level. ProcessMessage is registered only for GameWon, and it raises and saves the best count
 * when a new win beats it. Every level query works the level out again from that count.
 */
using System;
using System.Collections;
using MessageBrockerSystem;

namespace AchievementsSystem
{
	public class WinWithMostBallsLeft : IAchievementTracker
	{
		/// <summary>
		/// Key used both to load and to save the best count in ITrackerData.
		/// </summary>
		const string dataEntryName = "winwithmostballslefttracker_mostnumballs";
		int bronzeRequirement;
		int silverRequirement;
		int goldRequirement;
		int platinumRequirement;
		int numMostBallsLeft;
		ITrackerData trackerData;

		public WinWithMostBallsLeft(Achievement achievement, Hashtable requirements, ITrackerData trackerData)
		{			
			this.trackerData = trackerData;
			
			// retrieve requirements from hash passed in...
			bronzeRequirement = Convert.ToInt32(requirements[Achievement.Level.Bronze]);
			silverRequirement = Convert.ToInt32(requirements[Achievement.Level.Silver]);
			goldRequirement = Convert.ToInt32(requirements[Achievement.Level.Gold]);
			platinumRequirement = Convert.ToInt32(requirements[Achievement.Level.Platinum]);

			// Must run before CalculateCurrentLevel so that the starting level reflects the saved
			// count and not the field's default of zero.
			CreateOrLoadTrackerData();
			
			achievement.LevelReached = CalculateCurrentLevel();
		}
		
		public ArrayList GetProcessableMessageTypes()
		{
			// declare that this tracker can process a given number of messages...
			ArrayList messageTypes = new ArrayList();
			
			// this one only cares about when the player wins
			messageTypes.Add(Message.Type.GameWon);
				
			return messageTypes;
		}
		
		public Achievement.Level ProcessMessage(Message msg)
		{
			if (msg.MessageType == Message.Type.GameWon)
			{
				// The GameWon payload must be a Hashtable holding a boxed int under "count"; any
				// other shape makes this cast throw.
				int numBallsLeft = (int)((Hashtable)msg.MessageObject)["count"];
				
				// Only a strictly larger count is stored, so a win with an equal or smaller count
				// causes no write.
				if (numBallsLeft > numMostBallsLeft)
				{
					numMostBallsLeft = numBallsLeft;
					PersistTrackerData();
				}
			}
			
			// The level is returned for every message, even when the best count did not change.
			return CalculateCurrentLevel();
		}
		
		public string GetCurrentScore()
		{
			return "Most number of balls left: " + numMostBallsLeft.ToString();
		}
		
		public string GetNextLevelRequirement()
		{			
			// Example: with thresholds 1, 3, 5 and 7 and a best count of 4, the level is Silver
			// and the text is "Gold at 5 balls".
			switch(CalculateCurrentLevel())
			{
				case Achievement.Level.NotReached:
				{
					return "Bronze at " + bronzeRequirement.ToString() + " balls";
				}
				
				case Achievement.Level.Bronze:
				{
					return "Silver at " + silverRequirement.ToString() + " balls";
				}
				
				case Achievement.Level.Silver:
				{
					return "Gold at " + goldRequirement.ToString() + " balls";
				}
				case Achievement.Level.Gold:
				{
					return "Platinum at " + platinumRequirement.ToString() + " balls";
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
			// Checks run from the highest threshold down, so the first match is the highest level
			// reached; with thresholds 2, 4, 6 and 8 and a best of 5, platinum and gold fail and
			// Silver is returned.
			if (numMostBallsLeft >= platinumRequirement)
			{
				return Achievement.Level.Platinum;
			}
			else if (numMostBallsLeft >= goldRequirement)
			{
				return Achievement.Level.Gold;
			}
			else if (numMostBallsLeft >= silverRequirement)
			{
				return Achievement.Level.Silver;
			}
			else if (numMostBallsLeft >= bronzeRequirement)
			{
				return Achievement.Level.Bronze;
			}
			
			return Achievement.Level.NotReached;	
		}

		//=======================================================================

		void CreateOrLoadTrackerData()
		{
			// load most balls left
			numMostBallsLeft = trackerData.GetInt(dataEntryName, -1);
				
			// The default of -1 marks a missing entry; on first run a 0 is written so that later
			// loads find the entry.
			if (numMostBallsLeft == -1)
			{
				trackerData.SetInt(dataEntryName, 0);
				numMostBallsLeft = 0;
			}

		}

		//=======================================================================

		void PersistTrackerData()
		{
			trackerData.SetInt(dataEntryName, numMostBallsLeft);	
		}		
		
	}
}
