// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace KMLib
{
    /// <summary>A KML StyleMap: styles by key.</summary>
    public class StyleMap
    {
        public string Id { get; set; }
        public List<Pair> Pairs { get; set; } = new List<Pair>();

        internal static StyleMap FromXml(XElement element)
        {
            return new StyleMap { Id = KmlXml.Id(element), Pairs = KmlXml.Children(element, "Pair").Select(Pair.FromXml).ToList() };
        }
    }
}
