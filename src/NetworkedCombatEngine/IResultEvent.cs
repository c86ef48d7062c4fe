namespace NetworkedCombatEngine
{
	/// <summary>
	/// Marks an event that an action gives as its result.
	/// </summary>
	public interface IResultEvent
	{
	}
}
