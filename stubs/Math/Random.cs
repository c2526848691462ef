// Stand-in for Unity (not the engine): Random, the game's dice.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random Source = new System.Random(1);

        // Each boot throws the same dice, so a run of commands repeats.
        internal static void Reset() => Source = new System.Random(1);

        // A float between 0 and 1 inclusive.
        public static float value => (float)(Source.Next(0, 16777217) / 16777216.0);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // The upper bound is excluded; an empty range gives min.
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : Source.Next(minInclusive, maxExclusive);
    }
}
