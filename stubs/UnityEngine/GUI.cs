// Stand-in for UnityEngine.GUI (Unity 3): immediate-mode GUI calls draw nothing; controls return their value.
namespace UnityEngine
{
	public static class GUI
	{
		private static string nextName = "";
		private static string focused = "";

		public static void SetNextControlName(string name)
		{
			nextName = name;
		}

		public static void FocusControl(string name)
		{
			focused = name;
		}

		// the focused field takes the typed characters (up to maxLength) and Backspace of the current KeyDown event
		public static string TextField(Rect position, string text, int maxLength)
		{
			bool hasFocus = nextName != "" && nextName == focused;
			nextName = "";
			Event e = Event.current;
			if (hasFocus && e != null && e.type == EventType.KeyDown)
			{
				if (e.keyCode == KeyCode.Backspace && text.Length > 0)
				{
					text = text.Substring(0, text.Length - 1);
				}
				else if (e.character != '\0' && !char.IsControl(e.character) && text.Length < maxLength)
				{
					text += e.character;
				}
			}
			return text;
		}

		internal static void Reset()
		{
			nextName = "";
			focused = "";
		}

		public static void Label(Rect position, string text)
		{
			nextName = "";
		}
	}
}
