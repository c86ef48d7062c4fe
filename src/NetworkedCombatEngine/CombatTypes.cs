namespace NetworkedCombatEngine
{
	/// <summary>
	/// Kinds of combat. Single (one machine) is the offline game.
	/// </summary>
	public enum CombatTypes
	{
		Offline = 0,
		Single = Offline,
		Server,
		Multiplayer
	}
}
