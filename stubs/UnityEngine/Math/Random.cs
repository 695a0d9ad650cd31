// Stand-in for Unity's UnityEngine.Random (the engine is not here); only what the game calls.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        // In [0, 1], both ends included.
        public static float value => rng.Next(0x1000001) / (float)0x1000000;
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        // max is excluded; with min > max the result lies in (max, min], as in Unity.
        public static int Range(int minInclusive, int maxExclusive) =>
            minInclusive < maxExclusive ? rng.Next(minInclusive, maxExclusive) :
            minInclusive > maxExclusive ? minInclusive - rng.Next(0, minInclusive - maxExclusive) : minInclusive;
    }
}
