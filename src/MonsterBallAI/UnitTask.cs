/*
 * Abstract base for the AI's tasks. IsSuitable(unit) writes the cached path, distance and decision
 * tile for that unit alone, so each call overwrites the previous unit's values. TaskAssignment
 * reads them straight after.
 */
using System.Collections;
using NetworkedCombatEngine;
using MonsterBallModel;

namespace MonsterBallAI
{
	public abstract class UnitTask
	{
		protected ArrayList cachedPath;
		protected double cachedDistance;
		protected MBTileModel cachedDecisionTile;
		/// <summary>
		/// Base of every score numerator, which is MaxPriorityNumber minus general priority plus
		/// modifier; lower general priorities therefore rank higher.
		/// </summary>
		public static readonly double MaxPriorityNumber =  6.0;
	    protected Target taskTarget;

	    public ArrayList CachedPath
	    {
			get
			{
				return cachedPath;
			}
			set
			{
				cachedPath = value;
			}
		}

	    public double CachedDistance
	    {
			get
			{
				return cachedDistance;
			}
			set
			{
				cachedDistance = value;
			}
		}
		
	    public MBTileModel CachedDecisionTile
	    {
			get
			{
				return cachedDecisionTile;
			}
			set
			{
				cachedDecisionTile = value;
			}
		}

	    public UnitTask(Target target)
	    {
	        taskTarget = target;
	    }
	    
	    public abstract double GetGeneralPriority();
	    public abstract double GetPriorityModifier(MonsterBallUnit unit, out bool countDistance);
	    public abstract bool IsSuitable(MonsterBallUnit unit);
	}
}
