// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Xml.Linq;
using Core.Geometry;

namespace KMLib
{
    /// <summary>
    /// The box a ground overlay covers, in degrees; TopLeft and BottomRight give it as X longitude,
    /// Y latitude.
    /// </summary>
    public class LatLonBox
    {
        public double north { get; set; }
        public double south { get; set; }
        public double east { get; set; }
        public double west { get; set; }

        public Point3D TopLeft => new Point3D(west, north, 0);
        public Point3D BottomRight => new Point3D(east, south, 0);

        internal static LatLonBox FromXml(XElement element)
        {
            return new LatLonBox
            {
                north = KmlXml.Double(element, "north"),
                south = KmlXml.Double(element, "south"),
                east = KmlXml.Double(element, "east"),
                west = KmlXml.Double(element, "west")
            };
        }
    }
}
