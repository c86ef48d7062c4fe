using UnityEngine;

// The bazooka's missile: on "Explode" it leaves its explosion where it is and goes.
public class Missile : MonoBehaviour
{
	public GameObject explosion;

	private void Explode()
	{
		if (explosion != null)
		{
			Instantiate(explosion, transform.position, Quaternion.identity);
		}
		Destroy(gameObject);
	}
}
