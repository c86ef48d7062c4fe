/*
 * Stops emission on child particle emitters one frame after start, then removes the whole object
 * after five seconds.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Explosion : MonoBehaviour 
{

		public Explosion()
		{
		}
		
		public IEnumerator Start()
		{
				StartCoroutine(OneShotEmitters());
				yield return new WaitForSeconds(5f);
				Destroy(gameObject);
				yield break;
		}
		
		public IEnumerator OneShotEmitters()
		{
				// Waiting one frame gives emitters that start enabled a frame of emission before
				// they are stopped.
				yield return null;
		        for (int i = 0; i < transform.childCount; i++)
		        {
		                Transform trans = transform.GetChild(i);
		                if (trans.particleEmitter)
						{
		                        trans.particleEmitter.emit = false;
						}
		        }
				yield break;
		}
		
		public void Main()
		{
		}
}
