// Stand-in for Unity's UnityEngine.Random (engine math, real).
using System;

namespace UnityEngine
{
    // One shared pseudo-random generator, reseedable with InitState.
    public static class Random
    {
        private static readonly object s_Lock = new object();
        private static System.Random s_Rng = new System.Random();

        public static void InitState(int seed)
        {
            lock (s_Lock) s_Rng = new System.Random(seed);
        }

        // Uniform in [0, 1], both ends included.
        public static float value
        {
            get
            {
                lock (s_Lock) return s_Rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);
            }
        }

        // Inclusive of both ends.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // max is excluded; equal ends give min; reversed ends are swapped.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            lock (s_Lock)
            {
                return minInclusive < maxExclusive
                    ? s_Rng.Next(minInclusive, maxExclusive)
                    : s_Rng.Next(maxExclusive, minInclusive);
            }
        }
    }
}
