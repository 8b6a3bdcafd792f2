// Stand-in for UnityEngine.Random: random numbers from one shared System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random Rng = new System.Random();

        /// <summary>Float in [0, 1].</summary>
        public static float value => (float)Rng.NextDouble();

        /// <summary>Float between min and max.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>Int from min up to max, max excluded; min when they are equal.</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return Rng.Next(min, max);
            }
            // Equal bounds give min; reversed bounds give a value in (max, min], as in Unity.
            return min == max ? min : max + 1 + Rng.Next(min - max);
        }

        /// <summary>Uniform point in the unit disc.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }

        /// <summary>Uniform point in the unit ball.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }
    }
}
