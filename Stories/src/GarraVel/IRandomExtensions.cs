/*
 * Maps the integers from IRandom.Next onto floats, doubles and ranges by scaling them with fixed
 * constants.
 */
using System;
using UnityEngine;
using GarraVel;


namespace GarraVel {

    public static class IRandomExtensions {

        private const float IntToNormalizedFloat = 4.656613e-10f;
        private const double IntToNormalizedDouble = 4.656612877414201e-10;
        private const int BitsInInt = 32;

        public static float NextFloat(this IRandom random) {
            return (float)random.Next() * IntToNormalizedFloat;
        }

        public static double NextDouble(this IRandom random) {
            return (double)random.Next() * IntToNormalizedDouble;
        }

        /// <summary>
        /// The result is Next() modulo the span plus min; e.g. Next() of 17 with min 2 and max 7
        /// gives 17 % 5 + 2 = 4.
        /// </summary>
        public static int Range(this IRandom random, int min, int max) {
            return random.Next() % (max - min) + min;
        }

        /// <summary>
        /// Linear interpolation from min by the scaled value times the span.
        /// </summary>
        public static float Range(this IRandom random, float min, float max) {
            return min + random.NextFloat() * (max - min);
        }

        public static double Range(this IRandom random, double min, double max) {
            return min + random.NextDouble() * (max - min);
        }
    }

}
