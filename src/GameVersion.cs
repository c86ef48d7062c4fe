// Constants of this build: the demo build of the game, sold directly (no vendor).
public static class GameVersion
{
	public const string Version = "demo";
	public const string Vendor = "none";
}
