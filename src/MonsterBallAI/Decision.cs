/*
 * Outcome of one AI turn: an action to perform, or, from the parameterless constructor, a pass to
 * the next player with Action left null.
 */
using System;
using NetworkedCombatEngine;

namespace MonsterBallAI
{
    public class Decision
    {
        private DecisionType type;
        private IAction action;

        public Decision(IAction action)
        {
            this.action = action;
            this.type = DecisionType.Action;
        }
        public Decision()
        {
            this.type = DecisionType.NextPlayer;
        }

        public DecisionType Type
        {
            get { return type; }
        }

        public IAction Action
        {
            get { return action; }
        }
    }
}
