// Stand-in for the Unity engine: Random, seeded (1 by default) so that runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(1);

        public static void InitState(int seed) => rng = new System.Random(seed);

        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;

        public static float Range(float min, float max) => min + (max - min) * value;

        public static float value => (float)(rng.Next(int.MaxValue) / (double)(int.MaxValue - 1));
    }
}
