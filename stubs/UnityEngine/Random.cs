// Stand-in for UnityEngine.Random: real pseudo-random numbers (System.Random), reseeded by InitState.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random source = new System.Random();
        static readonly object gate = new object();

        public static void InitState(int seed) { lock (gate) source = new System.Random(seed); }

        /// <summary>From min (inclusive) to max (exclusive); min when max is not above it.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            lock (gate) return source.Next(min, max);
        }

        /// <summary>From min to max, both inclusive.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static float value
        {
            get { lock (gate) return (float)(source.Next(0, 16777217) / 16777216.0); }
        }
    }
}
