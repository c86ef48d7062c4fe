using System.Collections;

namespace AStar
{
	/// <summary>
	/// A node of the A* search: its parent, the cost from the start and the estimate to the goal.
	/// </summary>
	public class AStarNode
	{
		private AStarNode parent;
		private AStarNode goalNode;
		private double cost;
		private double goalEstimate;

		public AStarNode(AStarNode parent, double cost)
		{
			this.parent=parent;
			this.cost=cost;
		}

		public AStarNode Parent
		{
			get { return parent; }
		}

		public AStarNode GoalNode
		{
			get { return goalNode; }
			set { goalNode=value; }
		}

		public double Cost
		{
			get { return cost; }
		}

		public double GoalEstimate
		{
			get { return goalEstimate; }
			set { goalEstimate=value; }
		}

		public double TotalCost
		{
			get { return cost + goalEstimate; }
		}

		public virtual bool IsSameState(AStarNode node)
		{
			return false;
		}

		public virtual void Calculate()
		{
			goalEstimate=0;
		}

		public virtual void GetSuccessors(ArrayList successors)
		{
		}

		public virtual void PrintNodeInfo()
		{
		}
	}
}
