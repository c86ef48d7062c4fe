/*
 * Empty class whose constructor does nothing; no tracker here uses it.
 */
using UnityEngine;
using AchievementsSystem;
namespace Achievements{
	public class MyClass {
	
		public MyClass () {
			
		}
	}

	
}
