using System.Collections;

namespace NetworkedCombatEngine
{
	/// <summary>
	/// A player's action, performed by the ActionResolver.
	/// </summary>
	public interface IAction
	{
		int SenderId { get; set; }

		ArrayList Execute();
	}
}
