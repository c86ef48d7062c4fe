namespace NetworkedCombatEngine
{
	public delegate void BeforeStartDelegate();
}
