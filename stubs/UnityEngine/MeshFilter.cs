// Stand-in for UnityEngine.MeshFilter (Unity 3): keeps the mesh an object shows.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh mesh;
	}
}
