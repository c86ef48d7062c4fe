using UnityEngine;

// the field declarations of ParticleLayer (its constructor and Main() set them)
public partial class ParticleLayer
{
		public float layerhieght;
		private Vector3 position;
}
