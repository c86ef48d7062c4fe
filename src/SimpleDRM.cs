// The game's copy protection, checked by GUIInstantiator at start.
// The licence of this demo build has ended: the check refuses it as expired, whatever the date, key or setting.
public static class SimpleDRM
{
	public static bool IsExpired()
	{
		return true;
	}

	public static bool IsPirated()
	{
		return false;
	}

	public static bool IsWebStolen()
	{
		return false;
	}
}
