/*
 * Shared selection logic for AI plans. A subclass fills tasks, GeneratePossibleAssignments pairs
 * every unit in AIHelper.MyUnits with every task that accepts it, and ChoseTheBestAssignment sorts
 * by score and picks one. Lower difficulty may drift to lower score levels before a random tie
 * pick. With no assignments the result is a Decision that passes to the next player;
 * AIHelper.Reset must have run first, since the unit list comes from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MonsterBallModel;

namespace MonsterBallAI
{
    public abstract class BasePlan
    {
        #region Common
        private MBAI ai;
        protected ArrayList tasks;
        protected ArrayList assignments;
        // one generator for every pick: two made in a row from the clock can share a seed
        private static Random random = new Random();

        protected BasePlan()
        {
        }

        public MBAI AI
        {
            get { return ai; }
            set { ai = value; }
        }
        #endregion Common
    
        public abstract Decision MakeDecision();

    
        #region MakeTaskManagement
        /// <summary>
        /// IsSuitable runs once per unit and task pair in unit order, and each accepting pair
        /// becomes one TaskAssignment.
        /// </summary>
        protected void GeneratePossibleAssignments()
        {
            assignments = new ArrayList();
            foreach (MonsterBallUnit unit in AIHelper.MyUnits)
            {
                foreach (UnitTask task in tasks)
                {
                    if (task.IsSuitable(unit))
                    {
                        assignments.Add(new TaskAssignment(task, unit));
                    }
                }
            }
        }

        /// <summary>
        /// Hard always takes the top score level; Medium may step down up to 2 distinct lower
        /// scores, Easy up to 6.
        /// </summary>
        protected Decision ChoseTheBestAssignment()
        {
            if (assignments.Count == 0)
            {
                return new Decision();
            }
            assignments.Sort(new AssignmentScoreComparer());

            if (MonsterBallInit.Difficulty == AIDifficulty.Hard)
            {
                return ChoseAssignment(0, 0);
            }
            else if (MonsterBallInit.Difficulty == AIDifficulty.Medium)
            {
                return ChoseAssignment(0, 2);
            }
            else
            {
                return ChoseAssignment(0, 6);
            }
        }
        /// <summary>
        /// Random.Next excludes its upper bound, hence the +1 to make maxValue reachable.
        /// </summary>
        private Decision ChoseAssignment(int minValue, int maxValue)
        {
            int number = random.Next(minValue, maxValue + 1);
            TaskAssignment first = ChoseAssignmentByNumber(number);
            return RandomlyPickAssignment(first);
        }

        /// <summary>
        /// Walks the descending list and steps down one level each time a strictly lower score
        /// appears, stopping after number steps or at the end. With scores 9, 9, 7, 7, 4, number 1
        /// gives the first 7, and number 2 or more gives the 4.
        /// </summary>
        private TaskAssignment ChoseAssignmentByNumber(int number)
        {
            int i = 1;
            int decreaseCounter = 0;
            TaskAssignment fakeBestOne = (TaskAssignment)assignments[0];
            while (i < assignments.Count && decreaseCounter < number)
            {
                TaskAssignment assignment = (TaskAssignment)assignments[i];
                if (assignment.Score < fakeBestOne.Score)
                {
                    fakeBestOne = assignment;
                    decreaseCounter++;
                }
                i++;
            }
            return fakeBestOne;
        }
        /// <summary>
        /// Gathers every assignment with the same score as the chosen one, including ties above it,
        /// and picks among them uniformly, so ties are broken at random even on Hard.
        /// </summary>
        private Decision RandomlyPickAssignment(TaskAssignment first)
        {
            ArrayList assignmentsWithTheSameScore = new ArrayList();
            assignmentsWithTheSameScore.Add(first);
            foreach (TaskAssignment assignment in assignments)
            {
                // Reference comparison keeps first from being added twice.
                if (assignment != first && first.Score == assignment.Score)
                {
                    assignmentsWithTheSameScore.Add(assignment);
                }
            }
            int x = random.Next(0, assignmentsWithTheSameScore.Count);
            return (((TaskAssignment)assignmentsWithTheSameScore[x])).GetDecision();
        }

        private class AssignmentScoreComparer : IComparer
        {
            public AssignmentScoreComparer()
            {
            }

            /// <summary>
            /// Sorts higher scores first; ArrayList.Sort is not stable, so equal scores land in no
            /// fixed order before the random tie pick.
            /// </summary>
            public int Compare(object x, object y)
            {
                TaskAssignment a = (TaskAssignment)x;
                TaskAssignment b = (TaskAssignment)y;
                if (a.Score > b.Score)
                {
                    return -1;
                }
                if (a.Score < b.Score)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            }

        }
        #endregion MakeTaskManagement
    }
}
