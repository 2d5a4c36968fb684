// Stand-in for the Unity engine (UnityEngine.CoreModule): UnityEngine.Random over a seeded
// System.Random. The seed is fixed and set again when the engine resets, so a run repeats.
namespace UnityEngine
{
    public static partial class Random
    {
        private const int Seed = 12345;
        private static System.Random _rng = new System.Random(Seed);

        static Random() => Engine.Resetting += () => _rng = new System.Random(Seed);

        /// <summary>A number in [0, 1], both ends included.</summary>
        public static float value => (float)(_rng.Next() / (double)(int.MaxValue - 1));

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>An int in [min, max), max excluded; min when they are equal; (max, min] when reversed.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + (long)(_rng.NextDouble() * ((long)maxExclusive - minInclusive)));
            return (int)(maxExclusive + 1 + (long)(_rng.NextDouble() * ((long)minInclusive - maxExclusive)));
        }
    }
}
