namespace MonsterBallModel
{
	/// <summary>
	/// Outcome of an attack, stored as int in AttackEvent.
	/// </summary>
	public enum AttackResult
	{
		Ok,
		Fail,
		Draw,
		Merge
	}
}
