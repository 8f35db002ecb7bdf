using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// Holds one latitude/longitude point. The bounds code reads it as PointF(Lon, Lat), so X is
    /// longitude.
    /// </summary>
    public class Vertex
    {
        [XmlAttribute("lat")]
        public float Lat { get; set; }
        [XmlAttribute("lon")]
        public float Lon { get; set; }

	    // Required for serialization, do not change access level
        public Vertex ()
        {
        }

        /// <summary>
        /// Takes latitude first, which is the opposite of the X/Y order that PointF uses in the
        /// bounds code.
        /// </summary>
        public Vertex (float lat, float lon)
        {
            Lat = lat;
            Lon = lon;
        }
    }
}
