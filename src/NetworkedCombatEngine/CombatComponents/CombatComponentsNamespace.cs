namespace NetworkedCombatEngine.CombatComponents
{
	/// <summary>
	/// The combat components namespace: imported by the menus, nothing of it is used.
	/// </summary>
	internal static class CombatComponentsNamespace
	{
	}
}
