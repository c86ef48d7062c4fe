// Stand-in for UnityEngine.Light (Unity 3): nothing is lit; it keeps enabled (from Behaviour) and its intensity.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public float intensity = 1f;
	}
}
