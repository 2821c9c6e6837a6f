// Stand-in for UnityEngine.Random (the engine is not here): static random helpers backed by one System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object gate = new object();
        private static int currentSeed = Environment.TickCount;
        /// <summary>
        /// Every value in this class comes from System.Random, so a given seed yields other numbers
        /// than Unity's own generator gives for the same seed.
        /// </summary>
        private static System.Random rng = new System.Random(currentSeed);

        public static void InitState(int seed)
        {
            lock (gate) { currentSeed = seed; rng = new System.Random(seed); }
        }

        public static int seed
        {
            get => currentSeed;
            set => InitState(value);
        }

        private static double NextDouble() { lock (gate) return rng.NextDouble(); }

        // Inclusive [0,1], as Unity documents.
        public static float value
        {
            get { int n; lock (gate) n = rng.Next(0, 16777217); return n / 16777216f; }
        }

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive >= maxExclusive) return minInclusive;
            lock (gate) return rng.Next(minInclusive, maxExclusive);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double ang = NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(NextDouble());
                return new Vector2((float)(Math.Cos(ang) * r), (float)(Math.Sin(ang) * r));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = NextDouble() * 2.0 - 1.0, ang = NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
                return new Vector3((float)(r * Math.Cos(ang)), (float)(r * Math.Sin(ang)), (float)z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(NextDouble(), 1.0 / 3.0);

        public static Quaternion rotation
        {
            get
            {
                // Uniformly distributed unit quaternion (Shoemake).
                double u1 = NextDouble(), u2 = NextDouble() * 2.0 * Math.PI, u3 = NextDouble() * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }

        public static Quaternion rotationUniform => rotation;

        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax) => ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax)
            => ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
            => ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value);
            float s = Mathf.Lerp(saturationMin, saturationMax, value);
            float v = Mathf.Lerp(valueMin, valueMax, value);
            Color c = Color.HSVToRGB(h, s, v, true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
