// Stand-in for UnityEngine.Random (Unity 3): seeded pseudo-random numbers.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random rng = new System.Random();
		private static int currentSeed;

		public static int seed
		{
			get { return currentSeed; }
			set { currentSeed = value; rng = new System.Random(value); }
		}

		// min and max inclusive
		public static float Range(float min, float max)
		{
			return min + (float)rng.NextDouble() * (max - min);
		}

		// min inclusive, max exclusive
		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return rng.Next(min, max);
		}
	}
}
