// Stand-in for UnityEngine.Font (Unity 3): a font that has every printable character.
namespace UnityEngine
{
	public class Font : Object
	{
		public bool HasCharacter(char c)
		{
			return !char.IsControl(c);
		}
	}
}
