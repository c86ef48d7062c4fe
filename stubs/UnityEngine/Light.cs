// Stand-in for UnityEngine.Light (Unity 3): nothing is lit; it keeps enabled (from Behaviour).
namespace UnityEngine
{
	public class Light : Behaviour
	{
	}
}
