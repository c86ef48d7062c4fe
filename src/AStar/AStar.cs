using System.Collections;

namespace AStar
{
	/// <summary>
	/// A* path search. FindPath leaves in Solution the nodes from start to goal, or an empty list.
	/// </summary>
	public class AStar
	{
		private ArrayList openList=new ArrayList();
		private ArrayList closedList=new ArrayList();
		private ArrayList successors=new ArrayList();
		private ArrayList solution=new ArrayList();

		public AStar()
		{
		}

		public ArrayList Solution
		{
			get { return solution; }
		}

		public void FindPath(AStarNode start, AStarNode goal)
		{
			openList=new ArrayList();
			closedList=new ArrayList();
			solution=new ArrayList();

			start.GoalNode=goal;
			start.Calculate();
			openList.Add(start);
			while(openList.Count > 0)
			{
				AStarNode node=GetBest();
				openList.Remove(node);
				if(node.IsSameState(goal))
				{
					for(AStarNode n=node;n != null;n=n.Parent)
						solution.Insert(0, n);
					return;
				}

				closedList.Add(node);
				node.GetSuccessors(successors);
				foreach(AStarNode successor in successors)
				{
					if(Find(closedList, successor) != null)
						continue;

					successor.Calculate();
					AStarNode open=Find(openList, successor);
					if(open == null)
						openList.Add(successor);
					else if(successor.Cost < open.Cost)
					{
						openList.Remove(open);
						openList.Add(successor);
					}
				}
			}
		}

		private AStarNode GetBest()
		{
			AStarNode best=openList[0] as AStarNode;
			foreach(AStarNode node in openList)
				if(node.TotalCost < best.TotalCost)
					best=node;

			return best;
		}

		private AStarNode Find(ArrayList list, AStarNode node)
		{
			foreach(AStarNode n in list)
				if(n.IsSameState(node))
					return n;

			return null;
		}
	}
}
