// Stand-in for UnityEngine.Input (Unity 3): reads the input the host or a test sets through EngineHost
// (SetMousePosition, PressMouseButton, ReleaseMouseButton, PressKey, TypeText, SetAxis).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static Vector3 mouse;
		private static readonly bool[] held = new bool[3];
		private static readonly bool[] down = new bool[3];
		private static readonly bool[] up = new bool[3];
		private static readonly List<KeyCode> keysDown = new List<KeyCode>();
		private static readonly List<KeyCode> keysHeld = new List<KeyCode>();
		private static string typed = "";
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static readonly List<Event> events = new List<Event>();

		public static Vector3 mousePosition { get { return mouse; } }
		public static string inputString { get { return typed; } }

		public static bool GetMouseButton(int button) { return held[button]; }
		public static bool GetMouseButtonDown(int button) { return down[button]; }
		public static bool GetMouseButtonUp(int button) { return up[button]; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }

		public static float GetAxis(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		internal static void Press(int button)
		{
			held[button] = true;
			down[button] = true;
			events.Add(MouseEvent(EventType.MouseDown, button));
		}

		internal static void Release(int button)
		{
			held[button] = false;
			up[button] = true;
			events.Add(MouseEvent(EventType.MouseUp, button));
		}

		internal static void ReleaseKey(KeyCode key)
		{
			keysHeld.Remove(key);
		}

		internal static void PressKey(KeyCode key)
		{
			keysDown.Add(key);
			keysHeld.Add(key);
			Event e = new Event();
			e.type = EventType.KeyDown;
			e.keyCode = key;
			events.Add(e);
		}

		internal static void Type(string text)
		{
			typed += text;
			foreach (char c in text)
			{
				Event e = new Event();
				e.type = EventType.KeyDown;
				e.character = c;
				events.Add(e);
			}
		}

		// GUI events use a top-left origin, as Unity's do
		private static Event MouseEvent(EventType type, int button)
		{
			Event e = new Event();
			e.type = type;
			e.button = button;
			e.clickCount = 1;
			e.mousePosition = new Vector2(mouse.x, Screen.height - mouse.y);
			return e;
		}

		// the events of this frame for OnGUI, then a Repaint
		internal static List<Event> TakeEvents()
		{
			List<Event> list = new List<Event>(events);
			events.Clear();
			Event repaint = new Event();
			repaint.type = EventType.Repaint;
			repaint.mousePosition = new Vector2(mouse.x, Screen.height - mouse.y);
			list.Add(repaint);
			return list;
		}

		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++)
			{
				down[i] = false;
				up[i] = false;
			}
			keysDown.Clear();
			typed = "";
		}

		internal static void Reset()
		{
			EndFrame();
			for (int i = 0; i < 3; i++)
			{
				held[i] = false;
			}
			keysHeld.Clear();
			mouse = Vector3.zero;
			axes.Clear();
			events.Clear();
		}
	}
}
