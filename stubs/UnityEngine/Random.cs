// Stand-in for the Unity engine: Random (seeded differently at each launch; InitState gives a known sequence)
namespace UnityEngine {
	public static class Random {
		static System.Random rng = new System.Random();
		public static void InitState(int seed) { rng = new System.Random(seed); }
		/// <summary>Float in [0, 1] inclusive, as Unity.</summary>
		public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
	}
}
