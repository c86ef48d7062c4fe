namespace NetworkedCombatEngine.Common
{
	/// <summary>
	/// Marks an object of the model that is kept in sync (written to XML and rebuilt from it).
	/// </summary>
	public interface IActiveModel
	{
	}
}
