using System;
using Microsoft.Xna.Framework;

namespace Pizzarian.util
{
    /// <summary>
    /// Some useful randomization functions
    /// </summary>
    static class Randomize
    {
        /// <summary>
        /// One generator serves every call. System.Random isn't thread-safe, so calls belong on a
        /// single thread.
        /// </summary>
        static Random Generate = new Random();

        #region Random Number Generators
        /// <summary>
        /// Get a random int in the range of [min,max]
        /// </summary>
        public static int GetInt(int min, int max)
        {
            // Reversed bounds are accepted: GetInt(5, 2) draws from the same range as GetInt(2,
            // 5).
            if (min > max)
            {
                int temp = min;
                min = max;
                max = temp;
            }

            // Next excludes its upper bound, so the +1 lets max itself come up: GetInt(1, 6)
            // returns 1 to 6.
            return Generate.Next(min, max + 1);
        }
        /// <summary>
        /// Get a random double in the range of [min,max]
        /// </summary>
        public static double GetDouble(double min, double max)
        {
            if (min > max)
            {
                double temp = min;
                min = max;
                max = temp;
            }

            // NextDouble is in [0, 1), so GetDouble(2, 4) is 2 + 2 * r, from 2 up to but not
            // including 4.
            return Generate.NextDouble() * (max - min) + min;
        }
        /// <summary>
        /// Get a random float in the range of [min,max]
        /// </summary>
        public static float GetDouble(float min, float max)
        {
            if (min > max)
            {
                float temp = min;
                min = max;
                max = temp;
            }

            return (float)Generate.NextDouble() * (max - min) + min;
        }
        #endregion
    }
}
