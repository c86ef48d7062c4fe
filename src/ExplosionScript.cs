/*
 * Emits particles for half a second when an emitter is present, then schedules its own
 * destruction; also holds explosion settings.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public partial class ExplosionScript : MonoBehaviour 
{

		public ExplosionScript()
		{
			explosionRadius = 5f;
			explosionPower = 10f;
			explosionDamage = 100f;
			// The timer starts only after the emission wait: 0.5 + 2 = 2.5 seconds in all with an
			// emitter, 2 seconds without one.
			explosionTimeout = 2f;
		}
		
		public IEnumerator Start()
		{
				// emit particles briefly, then stop emission
                if (particleEmitter)
				{
                    particleEmitter.emit = true;
					yield return new WaitForSeconds(0.5f);
	                particleEmitter.emit = false;
				}
                //Destroy the gameObject after 'explosionTimeout' seconds
                Destroy(gameObject, explosionTimeout);
				yield break;
		}
		
		public void Main()
		{
		}
}
