// Stand-in for Unity's Random (engine random numbers; not rebuilt here), backed by System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random generator = new System.Random();

        // Seeds the generator so that the following numbers repeat.
        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // A float in 0..1, both ends included.
        public static float value => (float)(generator.Next() / (double)(int.MaxValue - 1));

        // min and max both included (swapped when min > max).
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // min included, max excluded; min when they are equal; the two swapped when min > max.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive > maxExclusive)
            {
                return Range(maxExclusive, minInclusive);
            }
            if (minInclusive < maxExclusive)
            {
                return minInclusive + (int)(generator.NextInt64((long)maxExclusive - minInclusive));
            }
            return minInclusive;
        }
    }
}
