using System.Collections;

namespace NetworkedCombatEngine
{
	public delegate void OnFinishTurnDelegate(Player oldPlayer, Player newPlayer, bool forced, ArrayList resultEvents);
}
