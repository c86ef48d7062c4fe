/*
 * Pairs one unit with one task and fixes the score used to rank that pairing.
 */
using MonsterBallModel;

namespace MonsterBallAI
{
	public class TaskAssignment
	{
		UnitTask task;
		MonsterBallUnit unit;
		double distance;
		double score;
		MBTileModel decisionTile;
		
		/// <summary>
		/// Reads the task's cached distance and decision tile, so it must be built right after
		/// task.IsSuitable(unit) returns true, before another IsSuitable call overwrites them.
		/// </summary>
		public TaskAssignment(UnitTask task, MonsterBallUnit unit)
		{
			this.task = task;
			this.unit = unit;
			this.distance = task.CachedDistance;
			this.decisionTile = task.CachedDecisionTile;
			
			bool countDistance;
			double modifier = task.GetPriorityModifier(unit, out countDistance);
			if (countDistance)
			{
				// Example: general priority 2, modifier 1.3 and distance 4 give (6 - 2 + 1.3) / 4
				// = 1.325.
				score = (UnitTask.MaxPriorityNumber - task.GetGeneralPriority() + modifier) / distance;	
			}
			else
			{
				score = UnitTask.MaxPriorityNumber - task.GetGeneralPriority() + modifier;
			}
		}
		
		public double Distance
		{
			get
			{
				return distance;
			}
		}
		
		public double Score
		{
			get
			{
				return score;
			}
		}
		
		public UnitTask Task
		{
			get
			{
				return task;
			}
		}
		
		public MonsterBallUnit Unit
		{
			get
			{
				return unit;
			}
		}
		
		public Decision GetDecision()
		{
			return AIHelper.GetDecision(unit, decisionTile);
		}
	}
}
