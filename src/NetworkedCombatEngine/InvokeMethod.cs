using System.Collections;

namespace NetworkedCombatEngine
{
	public delegate void InvokeMethod(Hashtable args);
}
