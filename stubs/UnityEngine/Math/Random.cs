// Stand-in of UnityEngine.Random: Unity's random numbers (float Range includes max, int Range excludes max).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        // Makes the sequence repeatable (Unity's Random.InitState).
        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static float value { get { return (float)rng.NextDouble(); } }

        public static float Range(float min, float max) {
            return min + (float)rng.NextDouble() * (max - min);
        }

        public static int Range(int min, int max) {
            if (max <= min) return min;
            return rng.Next(min, max);
        }
    }
}
