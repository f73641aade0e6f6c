// Stand-in for UnityEngine.Random (Unity engine): pseudo-random numbers from one seeded generator,
// so that a run repeats when the seed does (InitState sets it; it starts at 0).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random(0);

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // A float from min to max, both included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = generator.Next(0, 16777217) / 16777216f;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // An int from min up to but not including max; min itself when the range is empty.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            return (int)(minInclusive + generator.NextInt64((long)maxExclusive - minInclusive));
        }
    }
}
