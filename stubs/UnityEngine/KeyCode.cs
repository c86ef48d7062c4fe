// Stand-in for UnityEngine.KeyCode (Unity 3): the keys (only those the game names).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, RightArrow = 275, LeftArrow = 276, Home = 278, End = 279, PageUp = 280, PageDown = 281
	}
}
