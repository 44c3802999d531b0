// Stand-in for UnityEngine.Random (Unity engine): Range over a System.Random; the int form excludes its upper bound.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random _rng = new System.Random();

		public static void InitState(int seed) { _rng = new System.Random(seed); }

		public static int Range(int min, int max) { return max <= min ? min : _rng.Next(min, max); }

		public static float Range(float min, float max) { return min + (float)_rng.NextDouble() * (max - min); }

		public static float value { get { return (float)_rng.NextDouble(); } }
	}
}
