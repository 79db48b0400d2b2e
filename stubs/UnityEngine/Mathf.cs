// Stand-in for UnityEngine.Mathf and Random: float maths and a shared random source.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
        }
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();

        /// <summary>A float between min and max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (float)source.NextDouble() * (max - min);
        }

        /// <summary>An int from min included to max excluded (min when the range is empty).</summary>
        public static int Range(int min, int max)
        {
            return max > min ? source.Next(min, max) : min;
        }
    }
}
