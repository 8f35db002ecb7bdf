// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Collections.Generic;
using System.Xml.Linq;
using Core.Geometry;
using KMLib.Abstract;

namespace KMLib
{
    /// <summary>A KML LineString: a line through its coordinates in order.</summary>
    public class LineString : AGeometry
    {
        public IList<Point3D> coordinates { get; set; } = new List<Point3D>();

        internal static LineString FromXml(XElement element)
        {
            return new LineString { coordinates = Point3D.ParseList(KmlXml.Text(element, "coordinates")) };
        }
    }
}
