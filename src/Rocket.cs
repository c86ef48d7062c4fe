/*
 * Moves forward each frame and raycasts one step ahead; on a hit it spawns the optional explosion
 * prefab facing the surface normal, frees its emitters and destroys itself.
 */
using System;
using UnityEngine;

[Serializable]
public partial class Rocket : MonoBehaviour 
{
		public Rocket()
		{
			speed = 0f;
		}
		
		public void Update()
		{
			transform.Translate(Vector3.forward * speed * Time.deltaTime);
			var hit = new RaycastHit();
			// The ray covers one frame of travel, e.g. speed 20 at 0.05 s gives 1 unit; speed 0
			// never hits.
			if (Physics.Raycast(transform.position, transform.forward, out hit, speed * Time.deltaTime))
			{
				if (explosion)
				{
					Instantiate(explosion, hit.point, Quaternion.LookRotation(hit.normal));
				}
				DetachEmitters();
				Destroy(this.gameObject);
			}
		}
		
		/// <summary>
		/// Detach emitters so they will last the length of the particle life time.
		/// </summary>
		public void DetachEmitters()
		{
	        for (int i = 0; i < transform.childCount; i++)
	        {
	                Transform trans = transform.GetChild(i);
	                if (trans.particleEmitter)
					{
	                        // Unparenting keeps the emitter out of the Destroy call in Update.
	                        trans.parent = null;
	                        trans.particleEmitter.emit = false;
					}
	        }
		}
		
		public void Main() 
		{
		}
}
