// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Xml.Linq;
using KMLib.Abstract;

namespace KMLib
{
    /// <summary>A KML Polygon; only its outer boundary is read.</summary>
    public class Polygon : AGeometry
    {
        public OuterBoundaryIs OuterBoundaryIs { get; set; }

        internal static Polygon FromXml(XElement element)
        {
            var ring = KmlXml.Child(KmlXml.Child(element, "outerBoundaryIs"), "LinearRing");
            return new Polygon
            {
                OuterBoundaryIs = new OuterBoundaryIs { LinearRing = ring != null ? LinearRing.FromXml(ring) : new LinearRing() }
            };
        }
    }
}
