using UnityEngine;

// the field declarations of Rocket (its constructor sets speed)
public partial class Rocket
{
		public float speed;
		public GameObject explosion;
}
