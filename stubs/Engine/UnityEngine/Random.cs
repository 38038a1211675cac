// Stand-in for the Unity engine's Random (not the real engine): a seeded generator; Range(int) excludes max, Range(float) includes it.
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        static System.Random s_random = new System.Random();
        static int s_seed;

        public static int seed
        {
            get { return s_seed; }
            set { s_seed = value; s_random = new System.Random(value); }
        }

        /// <summary>
        /// NextDouble stays below 1, so value never returns 1 here, while Unity's value can return
        /// both 0 and 1.
        /// </summary>
        public static float value { get { return (float)s_random.NextDouble(); } }

        public static float Range(float min, float max)
        {
            // 2^24 + 1 steps over [0, 1], so that max can come out, as in Unity.
            double t = s_random.Next(0, 16777217) / 16777216.0;
            return min + (float)(t * (max - min));
        }

        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return s_random.Next(min, max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_random.NextDouble() * Math.PI * 2.0;
                double radius = Math.Sqrt(s_random.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = s_random.NextDouble() * 2.0 - 1.0;
                double angle = s_random.NextDouble() * Math.PI * 2.0;
                double r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }
    }
}
