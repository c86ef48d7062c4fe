/*
 * Runs a plan on a background thread and exposes the result through flags that a caller polls. The
 * expected order is MakeDecision, then waiting for DecisionReady or a non-null DecisionException,
 * then PerformDecision, then ClearDecision before the next turn. The constructor links the plan
 * back to this AI, and the public A* instance is the one AIHelper's path methods search with.
 */
using System;
using NetworkedCombatEngine;
using MonsterBallModel;
using AStar;

namespace MonsterBallAI
{
    public class MBAI
    {
        private Player player;
        private MBModel model;
        private Exception decisionException;

        private BasePlan plan;
        private AIStatistics statistics = new AIStatistics();
    
        public AStar.AStar astar = new AStar.AStar();

        private bool decisionReady;
        private bool decisionMakerCalled;
        private Decision decision;

        /// <summary>
        /// Setting plan.AI lets the plan hand this AI to AIHelper when it runs.
        /// </summary>
        public MBAI(MBModel model, Player player, BasePlan plan)
        {
            this.plan = plan;
            plan.AI = this;
            this.model = model;
            this.player = player;
        }

        public MBModel Model
        {
            get { return model; }
        }

        public Player Player
        {
            get { return player; }
        }

        public bool DecisionReady
        {
            get { return decisionReady; }
        }

        public bool DecisionMakerCalled
        {
            get { return decisionMakerCalled; }
        }

        public Exception DecisionException
        {
            get { return decisionException; }
        }

        public AIStatistics Statistics
        {
            get { return statistics; }
        }

        public Decision Decision
        {
            get { return decision; }
            set { decision = value; }
        }


        public void ClearDecision()
        {
            decisionReady = false;
            decisionMakerCalled = false;
            decisionException = null;
            decision = null;
        }

        /// <summary>
        /// Does nothing while a decision is stored; ClearDecision resets it so the next turn can
        /// start a thread.
        /// </summary>
        public void MakeDecision()
        {
            if (decision == null)
            {
                System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(MakeDecisionThread));
                t.Start();
                decisionMakerCalled = true;
            }
        }

        /// <summary>
        /// Any exception is stored instead of escaping the thread, and decisionReady then stays
        /// false.
        /// </summary>
        private void MakeDecisionThread()
        {
            try
            {
                DateTime startTime = DateTime.Now;

                decision = plan.MakeDecision();

                DateTime finishTime = DateTime.Now;
                TimeSpan decisionTime = finishTime - startTime;
                // Wall-clock milliseconds of plan.MakeDecision alone, overwritten on each run.
                statistics.TotalTime = decisionTime.TotalMilliseconds;

                decisionReady = true;
            }
            catch (Exception e)
            {
                decisionException = e;
            }
        }

        /// <summary>
        /// Needs a stored decision; a NextPlayer decision becomes a NextTurnAction for this AI's
        /// player.
        /// </summary>
        public void PerformDecision()
        {
            Decision d = decision;
            if (d.Type == DecisionType.Action)
            {
                Combat.ActionResolver.PerformAction(d.Action);
            }
            else
            {
                Combat.ActionResolver.PerformAction(new NextTurnAction(player));
            }
        }
    }
}
