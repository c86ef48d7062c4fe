using System.Collections;

namespace NetworkedCombatEngine
{
	public delegate void ActionResultDelegate(IAction action, ArrayList results);
}
