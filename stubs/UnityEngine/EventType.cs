// Stand-in for UnityEngine.EventType (Unity 3): the kind of a GUI Event.
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Used = 12
	}
}
