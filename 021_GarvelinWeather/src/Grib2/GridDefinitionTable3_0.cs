/*
 * Holds the decoded fields of a regular latitude/longitude grid. These are the earth shape as
 * scaled radius or axes, the counts Ni and Nj, the first and last points La1/Lo1 and La2/Lo2, the
 * increments Di and Dj, and the scanning mode.
 */
namespace Garvelin.Weather.Grib2
{
    /// <summary>
    /// Grid definition template 3.0: regular latitude/longitude grid, Ni points along a parallel
    /// and Nj along a meridian.
    /// </summary>
    public struct GridDefinitionTable3_0
    {
        public byte ShapeOfEarth;

        public byte ScaleFactorOfRadiusOfSphericalEarth;

        public float ScaleValueOfRadiusOfSphericalEarth;

        public byte ScaleFactorOfMajorAxisOfOblateSpheroidEarth;

        public float ScaledValueOfMajorAxisOfOblateSpheroidEarth;

        public byte ScaleFactorOfMinorAxisOfOblateSpheroidEarth;

        public float ScaledValueOfMinorAxisOfOblateSpheroidEarth;

        public uint Ni;

        public uint Nj;

        public float BasicAngleOfInitialProductionDomain;

        public float SubdivisionOfBasicAngle;

        public float La1;

        public float Lo1;

        public byte ResolutionAndComponentFlags;

        public float La2;

        public float Lo2;

        public float Di;

        public float Dj;

        /// <summary>
        /// Flag table 3.4 bits give the direction the points are scanned in.
        /// </summary>
        public byte ScanningMode;
    }
}
