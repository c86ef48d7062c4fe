/*
 * Builds a fixed set of achievements, each pairing display text with a tracker class that is
 * looked up by name and created through reflection, and keeps them in a table keyed by code.
 * AchievementRepository.Init creates the two message queues and then the achievements, and each
 * Achievement subscribes itself to GameActionMessages for the message types its tracker lists.
 * Incoming messages pass from Achievement.OnMessage to the tracker, which returns a level; when
 * that differs from the stored one, the achievement posts itself to AchievementReachedMessages.
 * The static achievementsPlayer is shared by every achievement and read by the trackers shown.
 */
using System;
using System.Collections;
using MessageBrockerSystem;

namespace AchievementsSystem
{
	public class Achievement : IMessageSubscriber
	{
		public enum Level {
			NotReached,
			Bronze,
			Silver,
			Gold,
			Platinum
		}

		/// <summary>
		/// Shared by all instances; the shown trackers count a kill only when the message sender
		/// equals this player, so it has to be set before kill messages arrive.
		/// </summary>
		public static NetworkedCombatEngine.Player achievementsPlayer;

		private string code;
		private string name;
		private string description;
		private IAchievementTracker tracker;

		private Level currentLevel;
		/// <summary>
		/// Writable because each tracker's constructor sets it from stored progress; after that
		/// only OnMessage changes it.
		/// </summary>
		public Level LevelReached {set {currentLevel = value;} get {return currentLevel;} }

		/// <summary>
		/// requirements maps each Level to a threshold and is handed unchanged to the tracker,
		/// which reads it.
		/// </summary>
		public Achievement(string code, string name, string description, string trackerType, Hashtable requirements, ITrackerData data) {
			this.code = code;
			this.name = name;
			this.description = description;
			// Set before the tracker is built, because the tracker constructor overwrites it with
			// the level derived from saved data; moving this after the tracker creation would
			// discard that loaded level.
			this.currentLevel = Level.NotReached;
			// trackerType must name a class in the AchievementsSystem namespace: an unknown name
			// makes Type.GetType return null and CreateInstance throw ArgumentNullException, and a
			// class without a public (Achievement, Hashtable, ITrackerData) constructor gives
			// MissingMethodException. A class that is not an IAchievementTracker becomes null
			// through the as cast and fails on the next line.
			this.tracker = Activator.CreateInstance(Type.GetType("AchievementsSystem." + trackerType), this, requirements, data) as IAchievementTracker;
			MessageBroker.Instance.AddSubscriber("GameActionMessages", this, tracker.GetProcessableMessageTypes());
		}

		public string GetCurrentScore() {
			return tracker.GetCurrentScore();
		}

		public string GetNextLevelRequirement() { return tracker.GetNextLevelRequirement(); }
		public string Code { get { return code; } }
		public string Name { get { return name; } }
		public string Description { get { return description; } }

		/// <summary>
		/// Every delivered message is forwarded; the tracker returns the level for its current
		/// count whether or not it changed, so the comparison below decides whether anything is
		/// sent.
		/// </summary>
		public void OnMessage(Message msg) {
			Level newLevel = tracker.ProcessMessage(msg);
			if(newLevel != this.currentLevel) {
				this.currentLevel = newLevel;
				// The achievement itself is the sender and the payload is null, so the sender is
				// the only thing that tells which achievement changed.
				MessageBroker.Instance.SendMessage("AchievementReachedMessages", new Message(this, (int)AchievementMessage.AchievementReached, null));
			}
		}
	}

	public class AchievementRepository
	{
		/// <summary>
		/// Created when the class is first used; the public constructor still allows other
		/// instances, and those start with a null table until Init.
		/// </summary>
		private static AchievementRepository repository = new AchievementRepository();

		private Hashtable achievements;

		public static AchievementRepository Instance {
			get {
				return repository;
			}
		}

		public AchievementRepository() {
		}

		/// <summary>
		/// Only the first call, while the table is null, does any work; later calls ignore their
		/// trackerData, so the store passed first stays bound to every tracker.
		/// </summary>
		public void Init(ITrackerData trackerData) {
			if(this.achievements == null) {
				// Both queues exist before CreateRepository, so every Achievement can subscribe to
				// GameActionMessages as it is constructed and later post to
				// AchievementReachedMessages.
				MessageBroker.Instance.CreateQueue("GameActionMessages");
                MessageBroker.Instance.CreateQueue("AchievementReachedMessages");
				this.achievements = new Hashtable();
				CreateRepository(trackerData);
			}
		}

		/// <summary>
		/// An unknown code returns null, since the Hashtable indexer yields null and casting null
		/// succeeds; before Init the table is null and this throws NullReferenceException.
		/// </summary>
		public Achievement GetAchievement(string code) {
			return (Achievement) achievements[code];
		}

		public void Dump() {
			// Hashtable order is unspecified, so the lines come out in no fixed order.
			foreach(Achievement ach in achievements.Values) Console.WriteLine(ach.Name + " : " + ach.LevelReached);
		}

		/// <summary>
		/// Each block builds a Level-to-threshold table, creates the achievement, which loads saved
		/// progress and subscribes, and stores it by code; Hashtable.Add throws ArgumentException
		/// on a repeated code. Keys are boxed Level values, the same keys the shown trackers read.
		/// </summary>
		private void CreateRepository(ITrackerData data)
		{

			Hashtable destroyerHash = new Hashtable();
			destroyerHash.Add(Achievement.Level.Bronze, 8);
			destroyerHash.Add(Achievement.Level.Silver, 24);
			destroyerHash.Add(Achievement.Level.Gold, 48);
			destroyerHash.Add(Achievement.Level.Platinum, 120);
			Achievement destroyerAchievement = new Achievement("MBDESTROYER", "Destroyer", "Kill as many balls as you can!", 
				"KillTracker", destroyerHash, data);
			achievements.Add(destroyerAchievement.Code, destroyerAchievement);

			Hashtable winnerHash = new Hashtable();
			winnerHash.Add(Achievement.Level.Bronze, 5);
			winnerHash.Add(Achievement.Level.Silver, 15);
			winnerHash.Add(Achievement.Level.Gold, 30);
			winnerHash.Add(Achievement.Level.Platinum, 75);
			Achievement winnerAchievement = new Achievement("MBWINNER", "Winner", "Win as many games as possible!", 
				"WinTracker", winnerHash, data);
			achievements.Add(winnerAchievement.Code, winnerAchievement);

			// Thresholds here fall from Bronze to Platinum; how they are compared is up to
			// WinOnLowestTurnTracker, which receives this table.
			Hashtable fastWinnerHash = new Hashtable();
			fastWinnerHash.Add(Achievement.Level.Bronze, 6);
			fastWinnerHash.Add(Achievement.Level.Silver, 5);
			fastWinnerHash.Add(Achievement.Level.Gold, 4);
			fastWinnerHash.Add(Achievement.Level.Platinum, 2);
			Achievement fastWinAchievement = new Achievement("MBFASTWINNER", "Fast Winner", "Win a game in as few turns as your can.", 
				"WinOnLowestTurnTracker", fastWinnerHash, data);
			achievements.Add(fastWinAchievement.Code, fastWinAchievement);
			
			// Same numbers as Destroyer but counted by BazookaKillTracker: 30 bazooka kills give
			// Silver and a next requirement of 'Gold at 48'.
			Hashtable rocketeerHash = new Hashtable();
			rocketeerHash.Add(Achievement.Level.Bronze, 8);
			rocketeerHash.Add(Achievement.Level.Silver, 24);
			rocketeerHash.Add(Achievement.Level.Gold, 48);
			rocketeerHash.Add(Achievement.Level.Platinum, 120);
			Achievement rocketeerAchievement = new Achievement("MBROCKETEER", "Rocketeer", "Kill as many balls as you can using the bazooka.", 
				"BazookaKillTracker", rocketeerHash, data);
			achievements.Add(rocketeerAchievement.Code, rocketeerAchievement);

			// Falling thresholds again, ending at 1 for Platinum; their meaning rests on
			// WinWithLowestBallsLeft.
			Hashtable closeCallHash = new Hashtable();
			closeCallHash.Add(Achievement.Level.Bronze, 5);
			closeCallHash.Add(Achievement.Level.Silver, 4);
			closeCallHash.Add(Achievement.Level.Gold, 3);
			closeCallHash.Add(Achievement.Level.Platinum, 1);
			Achievement closeCallAchievement = new Achievement("MBCLOSECALL", "Close Call", "Win a game with as few of your own balls left alive as possible.", 
				"WinWithLowestBallsLeft", closeCallHash, data);
			achievements.Add(closeCallAchievement.Code, closeCallAchievement);

			Hashtable dominatorHash = new Hashtable();
			dominatorHash.Add(Achievement.Level.Bronze, 6);
			dominatorHash.Add(Achievement.Level.Silver, 8);
			dominatorHash.Add(Achievement.Level.Gold, 10);
			dominatorHash.Add(Achievement.Level.Platinum, 12);
			Achievement dominatorAchievement = new Achievement("MBDOMINATOR", "Dominator", "Win a game with as many of your own balls left alive as possible.", 
				"WinWithMostBallsLeft", dominatorHash, data);
			achievements.Add(dominatorAchievement.Code, dominatorAchievement);

			Hashtable deathGloryHash = new Hashtable();
			deathGloryHash.Add(Achievement.Level.Bronze, 6);
			deathGloryHash.Add(Achievement.Level.Silver, 18);
			deathGloryHash.Add(Achievement.Level.Gold, 36);
			deathGloryHash.Add(Achievement.Level.Platinum, 90);
			Achievement deathGloryAchievement = new Achievement("MBDEATHGLORY", "Death or Glory", "Kill enemy balls by feeding them your own.", 
				"DeathOrGloryTracker", deathGloryHash, data);
			achievements.Add(deathGloryAchievement.Code, deathGloryAchievement);

			Hashtable killSpreeHash = new Hashtable();
			killSpreeHash.Add(Achievement.Level.Bronze, 4);
			killSpreeHash.Add(Achievement.Level.Silver, 6);
			killSpreeHash.Add(Achievement.Level.Gold, 8);
			killSpreeHash.Add(Achievement.Level.Platinum, 12);
			Achievement killSpreeAchievement = new Achievement("MBKILLSPREE", "Killing Spree", "Kill as many enemy balls as possible in a row without loosing one of your own.", 
				"KillStreakTracker", killSpreeHash, data);
			achievements.Add(killSpreeAchievement.Code, killSpreeAchievement);

			// With CloneWarsTracker's check, a single double clone kill already reaches Bronze.
			Hashtable cloneWarsHash = new Hashtable();
			cloneWarsHash.Add(Achievement.Level.Bronze, 1);
			cloneWarsHash.Add(Achievement.Level.Silver, 6);
			cloneWarsHash.Add(Achievement.Level.Gold, 10);
			cloneWarsHash.Add(Achievement.Level.Platinum, 14);
			Achievement cloneWarsAchievement = new Achievement("MBCLONEWARS", "Clone Wars", "Kill two enemy balls by using the clone or splitter device.", 
				"CloneWarsTracker", cloneWarsHash, data);
			achievements.Add(cloneWarsAchievement.Code, cloneWarsAchievement);
			
			Hashtable hungerHash = new Hashtable();
			hungerHash.Add(Achievement.Level.Bronze, 1);
			hungerHash.Add(Achievement.Level.Silver, 4);
			hungerHash.Add(Achievement.Level.Gold, 8);
			hungerHash.Add(Achievement.Level.Platinum, 15);
			Achievement hungerAchievement = new Achievement("MBHUNGER", "Hunger Strike", "Win games without eating a single enemy ball.", 
				"WinWithoutEatTracker", hungerHash, data);
			achievements.Add(hungerAchievement.Code, hungerAchievement);
			
			Hashtable technophobiaHash = new Hashtable();
			technophobiaHash.Add(Achievement.Level.Bronze, 1);
			technophobiaHash.Add(Achievement.Level.Silver, 4);
			technophobiaHash.Add(Achievement.Level.Gold, 8);
			technophobiaHash.Add(Achievement.Level.Platinum, 16);
			Achievement technophobiaAchievement = new Achievement("MBTECHPHOBIA", "Technophobia", "Win games without using any special tiles.", 
				"TechphobiaTracker", technophobiaHash, data);
			achievements.Add(technophobiaAchievement.Code, technophobiaAchievement);
			
			Hashtable firstBloodHash = new Hashtable();
			firstBloodHash.Add(Achievement.Level.Bronze, 6);
			firstBloodHash.Add(Achievement.Level.Silver, 8);
			firstBloodHash.Add(Achievement.Level.Gold, 10);
			firstBloodHash.Add(Achievement.Level.Platinum, 14);
			Achievement firstBloodAchievement = new Achievement("MBFIRSTBLOOD", "First Blood", "Win your first game, the difficulty will determine the level.", 
				"FirstBloodTracker", firstBloodHash, data);
			achievements.Add(firstBloodAchievement.Code, firstBloodAchievement);
			
			Hashtable onlineMasterHash = new Hashtable();
			onlineMasterHash.Add(Achievement.Level.Bronze, 4);
			onlineMasterHash.Add(Achievement.Level.Silver, 12);
			onlineMasterHash.Add(Achievement.Level.Gold, 24);
			onlineMasterHash.Add(Achievement.Level.Platinum, 60);
			Achievement onlineMasterAchievement = new Achievement("MBONLINEMASTER", "Online Master", "Win as many multiplayer games as you can!", 
				"OnlineWinTracker", onlineMasterHash, data);
			achievements.Add(onlineMasterAchievement.Code, onlineMasterAchievement);
			
			// Plague Bringer is added last; like every entry it is keyed by its Code, so codes
			// must stay distinct across all blocks.
			Hashtable plagueHash = new Hashtable();
			plagueHash.Add(Achievement.Level.Bronze, 4);
			plagueHash.Add(Achievement.Level.Silver, 12);
			plagueHash.Add(Achievement.Level.Gold, 24);
			plagueHash.Add(Achievement.Level.Platinum, 60);
			Achievement plagueAchievement = new Achievement("MBPLAGUE", "Plague Bringer", "Infect enemy balls with disease.", 
				"InfectionTracker", plagueHash, data);
			achievements.Add(plagueAchievement.Code, plagueAchievement);
		}
	}
}
