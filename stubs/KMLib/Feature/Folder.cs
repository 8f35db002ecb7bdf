// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System.Collections.Generic;
using System.Xml.Linq;
using KMLib.Abstract;

namespace KMLib.Feature
{
    /// <summary>A KML Folder: the features it holds, in order.</summary>
    public class Folder : AFeature
    {
        public List<AFeature> List { get; set; } = new List<AFeature>();

        internal new static Folder FromXml(XElement element)
        {
            return new Folder { List = ListFromXml(element) };
        }
    }
}
