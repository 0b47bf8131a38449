// Stand-in for UnityEngine.Random (Unity engine): seeded pseudo-random numbers so runs repeat.
namespace UnityEngine
{
    public sealed class Random
    {
        static System.Random rng = new System.Random(1);

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // [0, 1] inclusive, as Unity documents
        public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

        // min inclusive, max inclusive
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // min inclusive, max exclusive; max <= min gives min
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return rng.Next(min, max);
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }
    }
}
