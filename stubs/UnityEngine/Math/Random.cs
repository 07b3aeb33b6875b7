// Stand-in for UnityEngine.Random (Unity engine replacement for running the game outside Unity).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object s_Lock = new object();
        private static int s_Seed = Environment.TickCount;
        private static System.Random s_Rng = new System.Random(s_Seed);

        public static int seed
        {
            get
            {
                lock (s_Lock)
                {
                    return s_Seed;
                }
            }
            set
            {
                InitState(value);
            }
        }

        /// <summary>
        /// A given seed yields a different number sequence here than in Unity, because values come
        /// from System.Random rather than Unity's own generator.
        /// </summary>
        public static void InitState(int seed)
        {
            lock (s_Lock)
            {
                s_Seed = seed;
                s_Rng = new System.Random(seed);
            }
        }

        private static float NextInclusive01()
        {
            lock (s_Lock)
            {
                return s_Rng.Next(0, 0x1000001) / (float)0x1000000;
            }
        }

        public static float value
        {
            get { return NextInclusive01(); }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * NextInclusive01();
        }

        public static int Range(int min, int max)
        {
            if (min < max)
            {
                long dif = (long)max - min;
                return (int)(min + NextLong(dif));
            }
            if (min > max)
            {
                long dif = (long)min - max;
                return (int)(min - NextLong(dif));
            }
            return min;
        }

        private static long NextLong(long maxExclusive)
        {
            lock (s_Lock)
            {
                return s_Rng.NextInt64(maxExclusive);
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0F, Mathf.PI * 2F);
                float radius = Mathf.Sqrt(value);
                return new Vector2(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle));
            }
        }
    }
}
