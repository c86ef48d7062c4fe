/*
 * Each frame, places the object at its parent-relative rest point, shifted layerhieght units
 * toward the main camera.
 */
using System;
using UnityEngine;

[Serializable]
public partial class ParticleLayer : MonoBehaviour 
{

		public ParticleLayer()
		{
			layerhieght = 0f;
		}
		
		public void Update()
		{
			var cam = Camera.main.gameObject;
			var diff = cam.transform.position - transform.position;
			if (transform.parent)
			{
				if ((diff.magnitude > layerhieght) || layerhieght < 0f)
				{
					transform.position = transform.parent.TransformPoint(position) + (diff.normalized * layerhieght);
				}
			}
		}
		
		public void Main()
		{
			// Update relies on this stored rest point, so Main must run first.
			position = transform.localPosition;
		}
}
