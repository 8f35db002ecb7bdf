/*
 * Holds the seven parameters of a Helmert datum shift: translations Tx, Ty and Tz, rotations Rx,
 * Ry and Rz, and scale S. Because the constructor is private, outside code gets values only from
 * the two presets or from the default all-zero struct.
 */
namespace PRITEDEX.Freedom.Service.Formatting
{
    internal struct HelmertTransformConstants
    {
        public readonly double Tx, Ty, Tz;
        public readonly double Rx, Ry, Rz;
        public readonly double S;

        private HelmertTransformConstants(double tx, double ty, double tz,
                                          double rx, double ry, double rz,
                                          double s)
        {
            Tx = tx;
            Ty = ty;
            Tz = tz;
            Rx = rx;
            Ry = ry;
            Rz = rz;
            S = s;
        }

        public static HelmertTransformConstants Osgb36ToWgs84
        {
            get { return new HelmertTransformConstants(446.448, -125.157, 542.060, 0.15020, 0.24700, 0.84210, -20.4894); }
        }

        public static HelmertTransformConstants Wgs84ToOsgb36
        {
            // Every parameter is the negation of its Osgb36ToWgs84 counterpart, the usual
            // approximate inverse of a small-rotation Helmert shift.
            get { return new HelmertTransformConstants(-446.448, 125.157, -542.060, -0.15020, -0.24700, -0.84210, 20.4894); }
        }
    }
}
