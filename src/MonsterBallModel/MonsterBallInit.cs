/*
 * Sets up a match: it takes the model from Combat, reads an optional level XmlDocument, creates
 * two players, builds the grid and places each player's balls. The grid is either a hard-coded
 * special-tile layout on a gridM by gridN board or the map's own grid, and ball lives are either
 * random or taken from the map. InitPlayers must run before InitLevel and InitUnits, because units
 * are created for each player already registered in PlayerManager. Static fields carry the model,
 * document and description between these steps, and the configuration fields are defaults that a
 * loaded map may overwrite. SaveGame and LoadGame write and restore a running match as model,
 * players and turns sections.
 */
using System.Xml;

using NetworkedCombatEngine;
using SmartFoxClientAPI.Data;
using System.Collections;
using System;
using ActiveModel;

namespace MonsterBallModel
{	
    /// <summary>
    /// Класс, отвечающий за инициализацию игры.
    /// </summary>
	public static class MonsterBallInit
	{
        /// <summary>
        /// Режим тестирования сетевого взаимодействия.
        /// </summary>
        public static bool TestMode;
        
        /// <summary>
        /// Set by Init and reassigned by LoadGame; every helper below works on this reference.
        /// </summary>
        private static MBModel model;
        /// <summary>
        /// Null means a random board; otherwise it holds the level map whose grid and balls are
        /// loaded.
        /// </summary>
        private static XmlDocument xmldoc;
        /// <summary>
        /// Filled from the map in Init, read by InitLevel, and set to null for a random board.
        /// </summary>
        private static LevelDescription description;
        public static AIDifficulty Difficulty = AIDifficulty.Medium; 
        
        /// <summary>
        /// Инициализация параметров по умолчанию для случайного задания размера
        /// игрового поля и параметров каждого мячика.
        /// </summary>
        public static readonly int explosionTileRadius = 2;
        public static readonly int sicknessTurnsNumber = 4;
        public static readonly int sicknessRadius = 1;
        /// <summary>
        /// These are the board size and ball settings for the random board; gridM and gridN also
        /// place the second base corner in SetSpecialTiles.
        /// </summary>
        public static int gridM = 8;
        public static int gridN = 8;
        public static int ballsCount = 8;
        public static int minStartLife = 2;
        public static int maxStartLife = 8;
        /// <summary>
        /// Each of the ballsCount balls starts at minStartLife, and about sumLife more is spread
        /// over them, capped at maxStartLife. With the defaults, 8 balls start at 2 each and gain
        /// about 20 in total, averaging near 4.5.
        /// </summary>
        public static int sumLife = 20;
        public static int maxPlayerAP = 2;
        public static int maxUnitAP = 2;
        public static bool oneUnitPerTurn = true;
        
        /// <summary> Вероятность генерации белых шаров при завершении хода.
        ///  </summary>
        public static double whiteBallProbability = 0.2;
        /// <summary> Вероятность генерации секретных и клонирующих клеток ячеек при завершении хода.
        ///  </summary>
        public static double secretTileProbability = 0.1;
        /// <summary> Ограничение на количество секретных клеток на игровом поле.
        /// </summary>
		public static int maxSecrets = 6;
		
        
        /// <summary>
        /// Инициализация игры.
        /// </summary>
        /// <param name="args">
        /// Карта уровня и имена игроков.
        /// </param>
        public static void Init(params object[] args) {
            model = Combat.Model as MBModel;
            Combat.TurnController.OneUnitPerTurn = oneUnitPerTurn;

            // Current players names
            string player1Name = "Player1";
            string player2Name = "Player2";

            // Init test mode if needed
            TestMode = false;
            // A null args array, or a first item that is not an XmlDocument, leads to the random
            // board with the game mode taken from Combat.GameMode.
            if (args == null) 
            {
				// for offline mode
				xmldoc = null;
				// load game mode from CombatManager
				model.Game = (MonsterBallGame)Combat.GameMode;
			} 
            else 
            {
				xmldoc = args[0] as XmlDocument;
                // load offline players names
                if (Combat.CombatType == CombatTypes.Offline && args.Length > 2)
                {
                    // Names are taken only offline, and only when both follow the map in args, as
                    // in an array of length 3; otherwise the Player1 and Player2 defaults stay.
                    player1Name = (string)args[1];
                    player2Name = (string)args[2];
                }

                if (xmldoc == null)
                {
                    // no level chosen: the random board
                    model.Game = (MonsterBallGame)Combat.GameMode;
                }
                else
                {
                // The map's description decides the game mode, and the exact name networkTest
                // turns on TestMode, which fixes player order and gives every ball 6 lives.
                MapSaveLoad.LoadDescription(xmldoc, out description);
                // set network test mode if needed
                if (description.Name == "networkTest")
                {
                    TestMode = true;
                }
                // load game mode from map
                model.Game = description.GameMode;
                }
			}
            InitPlayers(player1Name, player2Name);
            // In replay mode nothing is built here; InitReplay supplies the model, so the local
            // reference is refreshed from Combat afterwards.
            if (!Combat.ReplayMode) {
                InitLevel();
                InitUnits();
                if (Combat.CombatType != CombatTypes.Multiplayer) 
                {
                    // Turn-end processing is subscribed locally for every combat type except
                    // Multiplayer.
                    Combat.TurnController.OnFinishTurn += model.OnFinishTurn; 
                }
                if (Combat.CombatType != CombatTypes.Offline) 
                {
                    // The message broker is disabled for every combat type other than Offline,
                    // before the GameRestart message is sent.
                    MessageBrockerSystem.MessageBroker.Instance.Enabled = false;
                }
                MessageBrockerSystem.MessageBroker.Instance.SendMessage("GameActionMessages", new MessageBrockerSystem.Message(null, MessageBrockerSystem.Message.Type.GameRestart, null));
            } else {
                Combat.InitReplay();
                model = Combat.Model as MBModel;
            }
        }
        
        /// <summary>
        /// Создает грид из переменных конфигурации
        /// </summary>
        private static void InitLevel() {
            // A fresh GridModel is assigned on each call, so a restart never reuses the previous
            // board.
            model.Grid = new GridModel();
            if (xmldoc == null) {
                model.Grid.Init(gridM, gridN, typeof(MBTileModel));
                SetSpecialTiles();
                description = null;
            } else {
                MapSaveLoad.LoadGrid(xmldoc, model);
				// A loaded map overwrites these static settings, and since nothing resets them, a
				// later random board keeps the map's values.
				whiteBallProbability = description.WhiteBallProbability;
				secretTileProbability = description.SecretProbability;
				maxSecrets = description.MaxSecrets;
			}
        }

        /// <summary>
        /// The fixed positions reach row 5 and column 7, so the board needs gridM of at least 6 and
        /// gridN of at least 8. Bases go on opposite corners only in BaseCapturing, and catapult
        /// and bazooka tiles are tagged to one side.
        /// </summary>
        private static void SetSpecialTiles() {
            if (model.Game == MonsterBallGame.BaseCapturing) {
                (model.Grid.GetTile(0, 0) as MBTileModel).Type = TileType.Base;
                (model.Grid.GetTile(gridM - 1, gridN - 1) as MBTileModel).Type = TileType.Base;
            }
            (model.Grid.GetTile(2, 3) as MBTileModel).Type = TileType.Split;
            (model.Grid.GetTile(5, 4) as MBTileModel).Type = TileType.Split;
            (model.Grid.GetTile(2, 0) as MBTileModel).Type = TileType.Catapult;
            (model.Grid.GetTile(2, 0) as MBTileModel).Tag = "green";
            (model.Grid.GetTile(5, 7) as MBTileModel).Type = TileType.Catapult;
            (model.Grid.GetTile(5, 7) as MBTileModel).Tag = "red";
            (model.Grid.GetTile(4, 2) as MBTileModel).Type = TileType.Fortress;
            (model.Grid.GetTile(3, 5) as MBTileModel).Type = TileType.Fortress;
            (model.Grid.GetTile(4, 0) as MBTileModel).Type = TileType.Bazooka;
            (model.Grid.GetTile(4, 0) as MBTileModel).Tag = "red";
            (model.Grid.GetTile(3, 7) as MBTileModel).Type = TileType.Bazooka;
            (model.Grid.GetTile(3, 7) as MBTileModel).Tag = "green";
            (model.Grid.GetTile(3, 3) as MBTileModel).Type = TileType.Explode;
            (model.Grid.GetTile(4, 5) as MBTileModel).Type = TileType.Clone;
            (model.Grid.GetTile(3, 2) as MBTileModel).Type = TileType.ExtraTurn;
        }
        
        /// <summary>
        /// Создает игроков.
        /// </summary>
        private static void InitPlayers(string player1Name, string player2Name) {
            // This is cleared first because a server game never sets it here, so no achievements
            // player carries over from an earlier match.
            AchievementsSystem.Achievement.achievementsPlayer = null;
            System.Random rnd = new System.Random();
            Player[] players = new Player[2];
            if (Combat.CombatType == CombatTypes.Offline) {
                // result is started player
                players[0] = new Player(1, player1Name, "green", maxPlayerAP);
				players[1] = new Player(2, player2Name, "red", maxPlayerAP);
                AchievementsSystem.Achievement.achievementsPlayer = players[0];
            } else if (Combat.CombatType == CombatTypes.Server) {
                // Users whose name before the first underscore is server are skipped. The first
                // remaining user becomes green and the next red, each keeping its SmartFox id, and
                // the loop stops after two.
                Hashtable users = Combat.Connection.SmartFox.GetActiveRoom().GetUserList();
                int i = 0;
                string tag = "green";
                foreach (User u in users.Values) {
                    if (u.GetName().Split('_')[0] != "server") {
                        string name = (string)u.GetVariable("playerName");
                        Player p = new Player(u.GetId(), name, tag, maxPlayerAP);
                        players[i] = p;
                        i++;
                        tag = "red";
                    }
                    if (i > 1) {
                        break;
                    }
                }
            }
            // Even odds decide which player is registered first; TestMode always keeps players[0]
            // first.
            if (rnd.NextDouble() >= 0.5 && TestMode == false) {
                Combat.PlayerManager.AddPlayer(players[1]);
                Combat.PlayerManager.AddPlayer(players[0]);
            } else {
                Combat.PlayerManager.AddPlayer(players[0]);
                Combat.PlayerManager.AddPlayer(players[1]);
            }
        }
        
        /// <summary>
        /// Создает игровые объекты игроков.
        /// </summary>
        static private void InitUnits() {
            // Each registered player gets balls from the map or on the random board, in
            // registration order.
            foreach (Player pl in Combat.PlayerManager.Players) {
                if (xmldoc == null) {
                    AddUnitsForPlayer(pl);
                } else {
                    AddUnitsFromMap(pl);
                }
            }
        }
        
        /// <summary>
        /// Создает игровые объекты игроков по параметрам, заложенным в конфигурации
        /// </summary>
        /// <param name="pl">A pl.</param>
        private static void AddUnitsForPlayer(Player pl) {
            // Green fills tile indices from 0 upward and red from the last index downward, so with
            // 64 tiles and 8 balls red occupies 63 down to 56.
            float[] lifes = MonsterBallHelper.GetRandomValues(ballsCount, sumLife, minStartLife, maxStartLife);
            for (int i = 0; i < ballsCount; i++) {
                MonsterBallUnit unit = model.AddUnit(pl, maxUnitAP, Convert.ToInt32(Math.Round(lifes[i]))); 
                TileModel tile = null;
                if (pl.Tag == "green") {
                    tile = model.Grid.GetTile(i);
                } else if (pl.Tag == "red") {
                    tile = model.Grid.GetTile(model.Grid.Count - i - 1);
                }
                // Each starting tile takes its owner's tag.
                tile.Tag = pl.Tag;
                tile.PoseUnit(unit);
            }
        }

        private static void AddUnitsFromMap(Player pl) {
            // Map balls are chosen by tag, not by player id: green reads p=1 and red reads p=2,
            // whatever ids the players were given.
            int plId = pl.Tag == "green" ? 1 : 2;
            // In TestMode every ball gets exactly 6 lives instead of random ones.
            if (TestMode) {
                XmlNodeList nodes = xmldoc.SelectNodes("//level/balls/b[@p=" + plId + "]");
                float[] lifes = new float[nodes.Count];
                for (int i = 0; i < nodes.Count; i++) {
                    lifes[i] = 6;
                }
                MapSaveLoad.LoadBallsWithLifes(xmldoc, pl, plId, model, lifes);
            } else {
                MapSaveLoad.LoadBalls(xmldoc, pl, plId, model);
            }
        }

        /// <summary>
        /// Builds a game root holding a model element with the model's XML text, followed by the
        /// players and turns sections, which LoadGame reads back by the same names.
        /// </summary>
        public static XmlDocument SaveGame(MBModel model) {
            XmlDocument xmldoc = new XmlDocument();
            XmlNode gameNode = xmldoc.CreateElement("game");
            xmldoc.AppendChild(gameNode);
            string modelText = model.GetXml(true);
            XmlNode modelNode = xmldoc.CreateElement("model");
            modelNode.InnerXml = modelText;
            gameNode.AppendChild(modelNode);
            XmlNode playersNode = Combat.PlayerManager.Save(xmldoc);
            gameNode.AppendChild(playersNode);
            XmlNode turnsNode = Combat.TurnController.Save(xmldoc);
            gameNode.AppendChild(turnsNode);
            return xmldoc;
        }

        public static void LoadGame(XmlDocument xmldoc) {
            XmlNode modelNode = xmldoc.SelectSingleNode("//game/model");
            // The model is rebuilt from its XML and made the current Combat model before players
            // and turns are loaded.
            model = BaseModel.CreateFromXml(modelNode.InnerXml) as MBModel;
            Combat.Model = model;
            model.Grid.SetLinks();
            Combat.PlayerManager.Load(xmldoc);
            // Green becomes the achievements player, as in the offline setup of InitPlayers.
            AchievementsSystem.Achievement.achievementsPlayer = Combat.PlayerManager.GetPlayerByTag("green");
            Combat.TurnController.Load(xmldoc);
            // The turn controller is pointed at the rebuilt units and players, and turn-end
            // processing is subscribed for every combat type, unlike in Init.
            Combat.TurnController.Units = model.Units;
            Combat.TurnController.Players = Combat.PlayerManager.Players;
            Combat.TurnController.OneUnitPerTurn = oneUnitPerTurn;
            Combat.TurnController.OnFinishTurn += model.OnFinishTurn;
        }        
    }
}
