// Stand-in for UnityEngine.Mesh (Unity 3): a mesh handle (no geometry is kept).
namespace UnityEngine
{
	public class Mesh : Object
	{
	}
}
