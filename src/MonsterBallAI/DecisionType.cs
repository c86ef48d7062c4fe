namespace MonsterBallAI
{
	public enum DecisionType
	{
		Action,
		NextPlayer
	}
}
