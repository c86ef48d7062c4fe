// Stand-in for UnityEngine.Material (Unity 3): keeps its colour and main texture.
namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
		}
	}
}
