// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Xml.Linq;
using Core.Geometry;
using KMLib.Abstract;

namespace KMLib
{
    /// <summary>A KML Point: one coordinate tuple.</summary>
    public class Point : AGeometry
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }

        internal static Point FromXml(XElement element)
        {
            var coordinates = Point3D.ParseList(KmlXml.Text(element, "coordinates"));
            if (coordinates.Count == 0)
                return new Point();
            return new Point { Longitude = coordinates[0].X, Latitude = coordinates[0].Y, Altitude = coordinates[0].Z };
        }
    }
}
