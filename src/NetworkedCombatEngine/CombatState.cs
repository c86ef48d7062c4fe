namespace NetworkedCombatEngine
{
	public enum CombatState
	{
		Challenge,
		Ready,
		Game,
		Finished,
		Draw
	}
}
