// Stand-in for UnityEngine.Random (engine): seeded pseudo-random numbers with Unity's Range rules.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random rng = new System.Random();
		private static readonly object gate = new object();

		public static void InitState(int seed) { lock (gate) rng = new System.Random(seed); }

		// Float range is inclusive of both ends.
		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = value;
			return minInclusive + (maxInclusive - minInclusive) * t;
		}

		// Int range excludes max; returns min when min == max; with min > max the result lies in (max, min].
		public static int Range(int minInclusive, int maxExclusive)
		{
			lock (gate)
			{
				if (maxExclusive > minInclusive) return minInclusive + rng.Next(maxExclusive - minInclusive);
				if (maxExclusive == minInclusive) return minInclusive;
				return minInclusive - rng.Next(minInclusive - maxExclusive);
			}
		}

		// [0, 1], both ends inclusive as Unity's.
		public static float value { get { lock (gate) return (float)(rng.Next(0, 16777217) / 16777216.0); } }
	}
}
