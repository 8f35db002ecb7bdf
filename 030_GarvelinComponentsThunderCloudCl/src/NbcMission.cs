/*
 * Describes one contour from an NBC mission, read from XML: an origin at Lat/Lon plus a list of
 * contour vertices. GetBoundingRect gives the lon/lat box that covers the origin and every vertex.
 */
using Garvelin.Components.Common;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class NbcMission
    {
        [XmlAttribute("cloudid")]
        public int CloudId { get; set; }
        [XmlAttribute("status")]
        public int Status { get; set; }
        [XmlAttribute("agent")]
        public int Agent { get; set; }
        [XmlAttribute("colour")]
        public int Colour { get; set; }
        [XmlAttribute("contourtype")]
        public int ContourType { get; set; }
        [XmlAttribute("lat")]
        public float Lat { get; set; }
        [XmlAttribute("lon")]
        public float Lon { get; set; }
        [XmlArray("verticies"), XmlArrayItem("vertex")]
        public List<Vertex> Verticies { get; set; }
        [XmlIgnore]
        public bool Visible { get; set; }

        public NbcMission()
        {
            Verticies = new List<Vertex>();
            Visible = true;
        }

        public RectangleF GetBoundingRect()
        {
            List<PointF> nbc = new List<PointF>();
            // The origin is always added, so the point list is never empty. With no vertices, the
            // result is a zero-size rectangle at the origin.
            nbc.Add(new PointF(Lon, Lat));
            foreach(Vertex v in Verticies)
            {
                nbc.Add(new PointF(v.Lon, v.Lat));
            }

            return SituationalAwareness.GetLocationBounds(nbc);
        }
    }
}
