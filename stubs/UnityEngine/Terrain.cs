// Stand-in for UnityEngine.Terrain (Unity 3): a flat terrain at its object's height.
namespace UnityEngine
{
	public class Terrain : Behaviour
	{
		public static Terrain activeTerrain
		{
			get { return Object.FindObjectOfType(typeof(Terrain)) as Terrain; }
		}

		// height at a world point, relative to the terrain's own position (flat: 0)
		public float SampleHeight(Vector3 worldPosition)
		{
			return 0f;
		}
	}
}
