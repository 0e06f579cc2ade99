// Stand-in for the Unity engine's Random (one shared generator: Range, value, insideUnitCircle), written for this project's build.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();
        private static readonly object sync = new object();

        public static void InitState(int seed)
        {
            lock (sync)
            {
                generator = new System.Random(seed);
            }
        }

        private static double NextDouble()
        {
            lock (sync)
            {
                return generator.NextDouble();
            }
        }

        // A float in [0, 1], both ends included.
        public static float value
        {
            get
            {
                int n;
                lock (sync)
                {
                    n = generator.Next(0, 0x1000000 + 1);
                }
                return n / (float)0x1000000;
            }
        }

        // Both ends included; min may be larger than max.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // The maximum is excluded; with min > max the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            lock (sync)
            {
                if (min < max)
                    return (int)(min + (long)(generator.NextDouble() * ((long)max - min)));
                return (int)(min - (long)(generator.NextDouble() * ((long)min - max)));
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = NextDouble() * Math.PI * 2.0;
                double radius = Math.Sqrt(NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }
}
