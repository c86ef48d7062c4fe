// the field declarations of ExplosionScript (its constructor sets their defaults)
public partial class ExplosionScript
{
		public float explosionRadius;
		public float explosionPower;
		public float explosionDamage;
		public float explosionTimeout;
}
