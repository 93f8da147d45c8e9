// Stand-in for Unity's Random: a seeded System.Random, so runs repeat. Range(int, int) excludes
// max; Range(float, float) includes both ends.
namespace UnityEngine
{
	public sealed class Random
	{
		const int Seed = 0;
		static System.Random _random = new System.Random(Seed);

		public static int Range(int min, int max)
		{
			if (min < max) return min + _random.Next(max - min);
			if (min > max) return min - _random.Next(min - max);
			return min;
		}

		public static float Range(float min, float max)
		{
			return min + (float)_random.NextDouble() * (max - min);
		}

		internal static void ResetStatics()
		{
			_random = new System.Random(Seed);
		}
	}
}
