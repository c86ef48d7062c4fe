namespace NetworkedCombatEngine.Common
{
	/// <summary>
	/// A board tile as the view sees it.
	/// </summary>
	public interface ITile
	{
		int Id { get; }
		int IPos { get; }
		int JPos { get; }
		int Type { get; }
	}
}
