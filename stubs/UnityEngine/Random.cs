// Stand-in for Unity's UnityEngine.Random: a seeded xorshift128 generator, so runs repeat.
using System;

namespace UnityEngine
{
    public class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0;
            internal uint s1;
            internal uint s2;
            internal uint s3;
        }

        static State s_State;

        /// <summary>
        /// Every run starts from seed 0, so the sequence is the same until InitState is called,
        /// unlike Unity, which seeds the generator with an arbitrary value at startup.
        /// </summary>
        static Random() { InitState(0); }

        public static void InitState(int seed)
        {
            uint s = (uint)seed;
            s_State.s0 = s;
            s_State.s1 = s_State.s0 * 1812433253u + 1u;
            s_State.s2 = s_State.s1 * 1812433253u + 1u;
            s_State.s3 = s_State.s2 * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1;
            s_State.s1 = s_State.s2;
            s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
            return s_State.s3;
        }

        // In [0, 1], both ends included.
        public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
                return minInclusive;
            if (minInclusive < maxExclusive)
                return minInclusive + (int)(Next() % (uint)(maxExclusive - minInclusive));
            return maxExclusive + 1 + (int)(Next() % (uint)(minInclusive - maxExclusive));
        }
    }
}
