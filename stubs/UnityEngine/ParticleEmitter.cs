// Stand-in for UnityEngine.ParticleEmitter (Unity 3): no particles; it keeps whether it emits.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;
	}
}
