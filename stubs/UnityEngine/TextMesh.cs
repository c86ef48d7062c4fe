// Stand-in for UnityEngine.TextMesh (Unity 3): keeps its text and font.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
	}
}
