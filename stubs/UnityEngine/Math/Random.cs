// Stand-in for Unity's Random: global pseudo-random source (int Range excludes max, float Range and value include it).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();
        private static readonly object s_Lock = new object();

        // Uniform in [0, 1], both ends included.
        public static float value
        {
            get
            {
                int bits;
                lock (s_Lock)
                {
                    bits = s_Random.Next(0x1000001);
                }
                return bits / (float)0x1000000;
            }
        }

        // Uniform in [min, max]; the bounds may be given in either order.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // Uniform in [min, max) when min < max, in (max, min] when min > max, and min when equal.
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            long span = Math.Abs((long)max - min);
            long offset;
            lock (s_Lock)
            {
                offset = s_Random.NextInt64(span);
            }
            return (int)(min < max ? min + offset : min - offset);
        }

        // Uniform direction: uniform height z and uniform angle around it.
        private static Vector3 OnUnitSphere()
        {
            float z = Range(-1f, 1f);
            float angle = Range(0f, 2f * Mathf.PI);
            float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
            return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
        }

        public static Vector3 insideUnitSphere
        {
            get { return OnUnitSphere() * (float)Math.Pow(value, 1.0 / 3.0); }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(value);
                return new Vector2(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle));
            }
        }

        // Uniformly distributed rotation (Shoemake's method).
        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = Range(0f, 2f * Mathf.PI), u3 = Range(0f, 2f * Mathf.PI);
                float a = (float)Math.Sqrt(1f - u1), b = (float)Math.Sqrt(u1);
                return new Quaternion(a * (float)Math.Sin(u2), a * (float)Math.Cos(u2), b * (float)Math.Sin(u3), b * (float)Math.Cos(u3));
            }
        }
    }
}
