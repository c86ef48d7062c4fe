namespace NetworkedCombatEngine
{
	/// <summary>
	/// Marks a unit (a ball) of the combat model.
	/// </summary>
	public interface IUnit
	{
	}
}
