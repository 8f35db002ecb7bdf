/*
 * Stores an ellipsoid's semi-major axis A, semi-minor axis B and flattening F, with presets for
 * the WGS84 and Airy 1830 ellipsoids built anew on each property read.
 */
namespace PRITEDEX.Freedom.Service.Formatting
{
    internal struct EllipseConstants
    {
        public readonly double A, B, F;

        public EllipseConstants(double a, double b, double f)
        {
            A = a;
            B = b;
            F = f;
        }

        public static EllipseConstants Wgs84
        {
            get { return new EllipseConstants(6378137, 6356752.3142, 1 / 298.257223563); }
        }

        public static EllipseConstants Airy1830
        {
            get { return new EllipseConstants(6377563.396, 6356256.910, 1 / 299.3249646); }
        }
    }
}
