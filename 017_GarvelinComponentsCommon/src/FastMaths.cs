namespace Garvelin.Components.Common
{
    /// <summary>
    /// Small maths helpers for the drawing and tiling code, on floats and ints where Math works on doubles.
    /// </summary>
    public static class FastMaths
    {
        /// <summary>
        /// The side of a map tile, in pixels of the most zoomed-in level, for a tile exponent - 1
        /// levels out from that level: value doubled once per level (Pow(256, 1) = 256,
        /// Pow(256, 3) = 1024; level 0 of a 20-level map, exponent 21, is 2^28 and fits an int).
        /// An exponent below 1 gives value.
        /// </summary>
        public static int Pow(int value, int exponent)
        {
            return exponent > 1 ? value << (exponent - 1) : value;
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
            return CalculationService.ToRadians(degrees);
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
