using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Small maths helpers for the drawing and tiling code, on floats and ints where Math works on doubles.
    /// </summary>
    public static class FastMaths
    {
        /// <summary>
        /// Integer power by repeated squaring; a negative exponent gives 1.
        /// </summary>
        public static int Pow(int value, int exponent)
        {
            int result = 1;
            while (exponent > 0)
            {
                if ((exponent & 1) == 1)
                {
                    result *= value;
                }
                value *= value;
                exponent >>= 1;
            }
            return result;
        }

        /// <summary>
        /// Two to the given power; a negative exponent gives 1.
        /// </summary>
        public static int Pow2(int exponent)
        {
            return exponent > 0 ? 1 << exponent : 1;
        }

        public static float Abs(float value)
        {
            return value < 0 ? -value : value;
        }

        public static float ToRadians(float degrees)
        {
            return degrees * (float)(Math.PI / 180.0);
        }

        public static float Largest(float a, float b)
        {
            return a > b ? a : b;
        }

        public static double Constrain(double value, double minimum, double maximum)
        {
            return value < minimum ? minimum : value > maximum ? maximum : value;
        }
    }
}
