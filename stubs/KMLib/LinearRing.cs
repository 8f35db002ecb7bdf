// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Collections.Generic;
using System.Xml.Linq;
using Core.Geometry;

namespace KMLib
{
    /// <summary>A closed ring of coordinates, the boundary of a polygon.</summary>
    public class LinearRing
    {
        public IList<Point3D> Coordinates { get; set; } = new List<Point3D>();

        internal static LinearRing FromXml(XElement element)
        {
            return new LinearRing { Coordinates = Point3D.ParseList(KmlXml.Text(element, "coordinates")) };
        }
    }
}
