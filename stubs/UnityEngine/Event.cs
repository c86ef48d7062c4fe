// Stand-in for UnityEngine.Event (Unity 3): the GUI event OnGUI is handling (EngineHost.Step sets Event.current).
namespace UnityEngine
{
	public class Event
	{
		public static Event current;

		public EventType type;
		public int button;
		public int clickCount;
		public Vector2 mousePosition;
		public KeyCode keyCode;
		public char character;

		public void Use()
		{
			type = EventType.Used;
		}
	}
}
