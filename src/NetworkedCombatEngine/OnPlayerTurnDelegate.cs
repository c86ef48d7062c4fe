namespace NetworkedCombatEngine
{
	public delegate void OnPlayerTurnDelegate(Player player);
}
