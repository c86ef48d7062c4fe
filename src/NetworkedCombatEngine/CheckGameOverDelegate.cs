namespace NetworkedCombatEngine
{
	public delegate void CheckGameOverDelegate();
}
