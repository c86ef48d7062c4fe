using System.Collections;
using NetworkedCombatEngine;
using AchievementsSystem;
using ActiveModel;
using ActiveView;
using MessageBrockerSystem;

namespace MonsterBallModel
{
    /// <summary>
    /// Finish manager.
    /// </summary>
	public static class MonsterBallFinish
	{
        private static MBModel model;
        public static MBModel Model {
            get { return model; }
            set { model = value; }
        }
		
        public static void Check() {
            Combat.TurnController.CheckGameOverByPlayersDeadState();
			if (Combat.State == CombatState.Game) {
                CheckGameOverByDeadlock();
            }
            if (model.Game == MonsterBallGame.BaseCapturing
                && Combat.State == CombatState.Game) {
                // если ещё никто не выиграл, проверяем состояние баз
                CheckGameOverByBasesState();
            }
            if (Combat.State == CombatState.Finished
                || Combat.State == CombatState.Draw) {
                SendFinishMessages();
            }
        }
		
        private static void SendFinishMessages() {
            MessageBroker.Instance.SendMessage("GameActionMessages", new Message(null, GameActionMessageNames.FinishMessage, null));
            if (Achievement.achievementsPlayer != null) {
                if (Achievement.achievementsPlayer.Won) {
                    int count = model.GetAlifeUnitsForPlayer(Achievement.achievementsPlayer).Count;
                    Hashtable param = new Hashtable();
                    param.Add("count", count);
                    param.Add("aidiff", MonsterBallInit.Difficulty);
                    MessageBroker.Instance.SendMessage("GameActionMessages", new Message(null, GameActionMessageNames.WonMessage, param));
                } else if (Achievement.achievementsPlayer.Lost) {
                    MessageBroker.Instance.SendMessage("GameActionMessages", new Message(null, GameActionMessageNames.LostMessage, null));
                } else if(Combat.State == CombatState.Draw) {
                    MessageBroker.Instance.SendMessage("GameActionMessages", new Message(null, GameActionMessageNames.DrawMessage, null));
                }
            }
        }
		
        /// <summary>
        /// Check if the game is over by deadlock.
        /// Общая ничья, если все живые шары заблокированы - т.е. не могут больше двигаться
        /// </summary>
        private static void CheckGameOverByDeadlock() {
            foreach (MonsterBallUnit unit in model.Units)
            {
                if (!unit.IsDead() && unit.Mode != MonsterBallUnitMode.White
                    && !MBActionHelper.DetectDeadlock(model, unit)) {
                    // если есть хотя бы один мобильный шар, игра продолжается
                    return;
                }
            }
            // не нашлось ни одого условия продолжения игры - объявляем ничью
            Combat.State = CombatState.Draw;
        }
		
        /// <summary>
        /// Check if the game is over by bases state.
        /// </summary>
        private static void CheckGameOverByBasesState() {
            CheckBase(model.GetBase("red"));
            if (Combat.State == CombatState.Game) {
                CheckBase(model.GetBase("green"));
            }
		}
		
        /// <summary>
        /// An enemy ball on the base wins the game for its owner.
        /// </summary>
        private static void CheckBase(TileModel baseTile) {
            if (baseTile != null && !baseTile.IsEmpty()) {
                MonsterBallUnit unit = model.GetUnit(baseTile.UnitId);
                if (unit.Mode != MonsterBallUnitMode.White && unit.Owner.Tag != baseTile.Tag) {
                    Combat.State = CombatState.Finished;
                    Combat.PlayerManager.SetPlayerWon(unit.OwnerId);
                    foreach (Player pl in Combat.PlayerManager.Players) {
                        if (pl != unit.Owner) {
                            Combat.PlayerManager.SetPlayerLost(pl.Id);
                        }
                    }
                }
            }
		}
    }
}
