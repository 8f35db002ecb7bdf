// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Xml.Linq;
using KMLib.Abstract;

namespace KMLib.Feature
{
    /// <summary>
    /// A KML Placemark: one geometry (point, line, polygon or a group of lines and polygons).
    /// </summary>
    public class Placemark : AFeature
    {
        public GeometryType GeometryType { get; set; }
        public AGeometry Geometry { get; set; }
        public Point Point => Geometry as Point;
        public LineString LineString => Geometry as LineString;
        public Polygon Polygon => Geometry as Polygon;
        public MultiGeometry MultiGeometry => Geometry as MultiGeometry;
        public LookAt LookAt { get; set; }

        internal new static Placemark FromXml(XElement element)
        {
            var placemark = new Placemark();
            var lookAt = KmlXml.Child(element, "LookAt");
            if (lookAt != null)
                placemark.LookAt = LookAt.FromXml(lookAt);

            foreach (var child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "Point":
                        placemark.GeometryType = GeometryType.Point;
                        placemark.Geometry = Point.FromXml(child);
                        return placemark;
                    case "LineString":
                        placemark.GeometryType = GeometryType.LineString;
                        placemark.Geometry = LineString.FromXml(child);
                        return placemark;
                    case "Polygon":
                        placemark.GeometryType = GeometryType.Polygon;
                        placemark.Geometry = Polygon.FromXml(child);
                        return placemark;
                    case "MultiGeometry":
                        placemark.GeometryType = GeometryType.MultiGeometry;
                        placemark.Geometry = MultiGeometry.FromXml(child);
                        return placemark;
                }
            }
            return placemark;
        }
    }
}
