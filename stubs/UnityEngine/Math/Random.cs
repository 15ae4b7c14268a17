// Stand-in for Unity's engine (UnityEngine): Random, a seeded generator (System.Random underneath) so a given seed replays the same numbers.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int currentSeed;
		static System.Random rng = new System.Random(0);

		public static int seed { get { return currentSeed; } set { currentSeed = value; rng = new System.Random(value); } }

		// [0, 1], both ends included.
		public static float value { get { return (float)(rng.Next(int.MaxValue) / (double)(int.MaxValue - 1)); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }
		// [min, max): max excluded; min when they are equal.
		public static int Range(int min, int max)
		{
			if (min < max) return min + rng.Next(max - min);
			if (min > max) return min - rng.Next(min - max);
			return min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
	}
}
