// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using KMLib.Abstract;

namespace KMLib
{
    /// <summary>A KML MultiGeometry: the lines and polygons it groups.</summary>
    public class MultiGeometry : AGeometry
    {
        public IList<LineString> LineStrings { get; set; } = new List<LineString>();
        public IList<Polygon> Polygons { get; set; } = new List<Polygon>();

        internal static MultiGeometry FromXml(XElement element)
        {
            return new MultiGeometry
            {
                LineStrings = KmlXml.Children(element, "LineString").Select(LineString.FromXml).ToList(),
                Polygons = KmlXml.Children(element, "Polygon").Select(Polygon.FromXml).ToList()
            };
        }
    }
}
