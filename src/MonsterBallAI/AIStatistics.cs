/*
 * Plain container for timing and count figures of the AI's decisions; MBAI overwrites TotalTime in
 * milliseconds after each plan run, and every other value is a bare get/set with no logic.
 */
namespace MonsterBallAI
{
    public class AIStatistics
    {
        private double selectionTime;
        private double treeTime;
        private double totalTime;
        private int selectedGroupsCount;
        private int decisionsCount;

        public AIStatistics()
        {
        }

        public double TreeTime
        {
            get { return treeTime; }
            set { treeTime = value; }
        }

        public double TotalTime
        {
            get { return totalTime; }
            set { totalTime = value; }
        }

        public double SelectionTime
        {
            get { return selectionTime; }
            set { selectionTime = value; }
        }

        public int SelectedGroupsCount
        {
            get { return selectedGroupsCount; }
            set { selectedGroupsCount = value; }
        }

        public int DecisionsCount
        {
            get { return decisionsCount; }
            set { decisionsCount = value; }
        }
    }
}
