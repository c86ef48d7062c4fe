/*
 * Destroys the explosion's game object five seconds after Start launches its waiting coroutine.
 */
using UnityEngine;
using System.Collections;

public class BallExplosion : MonoBehaviour {
	// Use this for initialization
	void Start ()
	{
		StartCoroutine(DestroyExplosion());
	}
	
	private IEnumerator DestroyExplosion()
	{
		yield return new WaitForSeconds(5);

		Destroy(this.gameObject);
	}
}
