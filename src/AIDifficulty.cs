/// <summary>
/// Difficulty of the computer opponent.
/// </summary>
public enum AIDifficulty
{
	Easy,
	Medium,
	Hard
}
