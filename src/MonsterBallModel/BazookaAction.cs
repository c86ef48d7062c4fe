/*
 * Resolves a bazooka shot: a Bazooka-mode ball spends a fixed 2 AP to destroy an enemy ball, with
 * no path or distance check. Execute returns null when the attacker cannot act, and outside
 * virtual mode adds a missed event when the owners match, the mode is wrong or AP is short.
 * Otherwise it adds a BazookaEvent, plus a rupture event when the defender dies. A Fortress
 * defender survives the shot, but the attacker still pays and loses bazooka mode.
 */
using System;
using System.Collections;

using NetworkedCombatEngine;
using NetworkedCombatEngine.Common;
using ActiveModel;

namespace MonsterBallModel
{
    public class BazookaAction : BaseAction, IAction
    {
        #region Local fields

        [ModelField]
        protected int attackerId;
        [ModelField]
        protected int defenderId;
        #endregion

        #region Props

        public MonsterBallUnit Attacker
        {
            get
            {
                return (model as MBModel).GetUnit(attackerId);
            }
        }

        public MonsterBallUnit Defender
        {
            get
            {
                return (model as MBModel).GetUnit(defenderId);
            }
        }

        #endregion

        #region Contructors

        public BazookaAction()
        {
        }

        public BazookaAction(MonsterBallUnit attacker, MonsterBallUnit defender) : base(attacker.OwnerId)
        {
            attackerId = attacker.Id;
            defenderId = defender.Id;
        }

        public BazookaAction(MonsterBallUnit attacker, MonsterBallUnit defender, IActiveModel model)
            : base(attacker.OwnerId, model)
        {
            attackerId = attacker.Id;
            defenderId = defender.Id;
        }
        #endregion

        #region Execution logic

        /// <summary>
        /// Execute action
        /// 
        /// All we need to do is to check possibity of attack, update for attacker and
        /// "send" event for both attacker and defender.
        /// </summary>
        override public ArrayList Execute()
        {
            MBModel mbModel = (model as MBModel);
            MonsterBallUnit attacker = Attacker;
            MonsterBallUnit defender = Defender;

            // Ball has been destroyed while this actopm was in queue
            if (!attacker.CanGo())
                return null;

            // There is no nested mode here, so a unit that cannot go always produces null before
            // this point.
            ArrayList resultEvents = new ArrayList();
            MBTileModel attackerTile = mbModel.Grid.GetTile(attacker.TileId) as MBTileModel;
            MBTileModel defenderTile = mbModel.Grid.GetTile(defender.TileId) as MBTileModel;

            // The cost does not depend on distance, and an AP of exactly 2 is enough.
            int bazookaAP = 2;

            /// Check if there is possibility for bazooka - dependent on unit mode and player
            if (attacker.OwnerId != defender.OwnerId &&
                attacker.Mode == MonsterBallUnitMode.Bazooka && attacker.AP >= bazookaAP)
            {
                attacker.AP -= bazookaAP;
                // A Fortress defender stays alive on its tile; only the attacker's AP and mode
                // change.
                if (defender.Mode != MonsterBallUnitMode.Fortress)
                {
                    defenderTile.RemoveUnit(defender);
                     defender.KillUnit();
                }

                // The shot is single use: the attacker returns to Normal mode and its tile type is
                // reset, whether or not the defender died.
                attacker.Mode = MonsterBallUnitMode.Normal;
                attackerTile.Type = TileType.Normal;

                if (!ActionResolver.VirtualMode)
                {
                    resultEvents.Add(new BazookaEvent(attacker, defender));

                    // The kill message and rupture event are sent only for a destroyed defender,
                    // while the BazookaEvent is added even when a Fortress withstands the shot.
                    if (defender.Mode != MonsterBallUnitMode.Fortress)
                    {
                        MessageBrockerSystem.MessageBroker.Instance.SendMessage("GameActionMessages", new MessageBrockerSystem.Message(attacker.Owner, MessageBrockerSystem.Message.Type.Kill, AchievementsSystem.KillType.Bazooka));
                        resultEvents.Add(new UnitRuptureEvent(defender));
                    }
                }
            }
            else
            {                
                // Same-owner targets, a non-Bazooka attacker and AP below 2 all land here, leaving
                // the model unchanged.
                if (!ActionResolver.VirtualMode)
                    resultEvents.Add(new AttackMissedEvent());                
            }

            return resultEvents;
        }
        #endregion
    }
}
