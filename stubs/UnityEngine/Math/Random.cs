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

        private static int NextInt(int maxExclusive)
        {
            lock (s_Lock)
            {
                return s_Rng.Next(maxExclusive);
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

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1F, 1F);
                float angle = Range(0F, Mathf.PI * 2F);
                float r = Mathf.Sqrt(Math.Max(0F, 1F - z * z));
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                float radius = (float)Math.Pow(value, 1.0 / 3.0);
                return onUnitSphere * radius;
            }
        }

        public static Quaternion rotation
        {
            get
            {
                float u1 = value;
                float u2 = Range(0F, Mathf.PI * 2F);
                float u3 = Range(0F, Mathf.PI * 2F);
                float a = Mathf.Sqrt(1F - u1);
                float b = Mathf.Sqrt(u1);
                return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
            }
        }

        public static Quaternion rotationUniform
        {
            get { return rotation; }
        }

        public static Color ColorHSV()
        {
            return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value);
            float s = Mathf.Lerp(saturationMin, saturationMax, value);
            float v = Mathf.Lerp(valueMin, valueMax, value);
            Color result = Color.HSVToRGB(h, s, v, true);
            result.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return result;
        }
    }
}
