/*
 * Describes one obstacle area, read from XML, placed at Lat/Lon and shaped by AreaType. Circle,
 * rectangle and ellipse areas use the same V1/V2/Orientation rules as IndirectFireElement. Line
 * and multi-path areas instead treat V1 as a point count and take the extra points from the fixed
 * V3 to V7 attribute pairs. GetBoundingRect sends every shape to the SituationalAwareness helpers.
 */
using Garvelin.Components.Common;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class Obstacle
    {
        [XmlAttribute("missionid")]
        public int MissionId { get; set; }
        [XmlAttribute("forcename")]
        public string ForceName { get; set; }
        [XmlAttribute("forcecolour")]
        public int ForceColour { get; set; }
        [XmlAttribute("displayid")]
        public string DisplayId { get; set; }
        [XmlAttribute("status")]
        public int Status { get; set; }
        [XmlAttribute("obstacletype")]
        public int ObstacleType { get; set; }
        [XmlAttribute("areatype")]
        public int AreaType { get; set; }
        [XmlAttribute("lat")]
        public float Lat { get; set; }
        [XmlAttribute("lon")]
        public float Lon { get; set; }
        [XmlAttribute("orientation")]
        public int Orientation { get; set; }
        [XmlAttribute("v1")]
        public int V1 { get; set; }
        [XmlAttribute("v2")]
        public int V2 { get; set; }
        /// <summary>
        /// V3 to V7 hold the second to sixth points of a line or multi-path. They are read only for
        /// AreaType 3 and 4.
        /// </summary>
        [XmlAttribute("v3lat")]
        public float V3Lat { get; set; }
        [XmlAttribute("v3lon")]
        public float V3Lon { get; set; }
        [XmlAttribute("v4lat")]
        public float V4Lat { get; set; }
        [XmlAttribute("v4lon")]
        public float V4Lon { get; set; }
        [XmlAttribute("v5lat")]
        public float V5Lat { get; set; }
        [XmlAttribute("v5lon")]
        public float V5Lon { get; set; }
        [XmlAttribute("v6lat")]
        public float V6Lat { get; set; }
        [XmlAttribute("v6lon")]
        public float V6Lon { get; set; }
        [XmlAttribute("v7lat")]
        public float V7Lat { get; set; }
        [XmlAttribute("v7lon")]
        public float V7Lon { get; set; }
        [XmlIgnore]
        public bool Visible { get; set; }

        public Obstacle()
        {
            Visible = true;
        }

        public RectangleF GetBoundingRect()
        {
            // An AreaType outside 0 to 4 keeps this zero-size rectangle at Lat/Lon.
            RectangleF bounds = new RectangleF(Lon, Lat, 0, 0);
            switch(AreaType)
            {
                case 0: // Circle
                    bounds = SituationalAwareness.GetLocationBounds(
                        new Location(Lat, Lon), V1);
                    break;
                case 1: // Rectangle
                    float fOrient = CalculationService.MilsToDegrees(Orientation);
                    // As in IndirectFireElement, V1 is the diagonal length in metres and the two
                    // projected points are opposite corners.
                    Distance diag = new Distance(V1 / 2f, DistanceUnit.Metres);
                    Location loc = new Location(Lat, Lon);
                    Location neTarg = CalculationService.PointAtBearingFrom(loc,
                        new Bearing(fOrient, BearingUnit.Degrees), diag);
                    Location swTarg = CalculationService.PointAtBearingFrom(loc,
                        new Bearing(180f + fOrient, BearingUnit.Degrees), diag);
                    // Sorts the two corner coordinates so the rectangle built below has
                    // non-negative width and height whatever the orientation.
                    Location nTarg = new Location(System.Math.Max(neTarg.Latitude, swTarg.Latitude),
                        System.Math.Min(neTarg.Longitude, swTarg.Longitude));
                    Location sTarg = new Location(System.Math.Min(neTarg.Latitude, swTarg.Latitude),
                        System.Math.Max(neTarg.Longitude, swTarg.Longitude));
                    bounds = new RectangleF((float)nTarg.Longitude, (float)sTarg.Latitude, 
                        (float)(sTarg.Longitude - nTarg.Longitude), 
                        (float)(nTarg.Latitude - sTarg.Latitude));
                    break;
                case 2: // Ellipse
                    bounds = SituationalAwareness.GetLocationBounds(new Location(Lat, Lon),
                        V1, V2, CalculationService.MilsToDegrees(Orientation));
                    break;
                case 3: // Line
                case 4: // Multi-Path
                    // Lat/Lon is always the first point. V1 is the total count, so each extra pair
                    // is added only when V1 exceeds its position. For example, V1 = 3 gives
                    // Lat/Lon, V3 and V4. V1 of 1 or less gives a zero-size box, and values above
                    // 6 stop at V7.
                    List<PointF> line = new List<PointF>();
                    line.Add(new PointF(Lon, Lat));
                    if (V1 > 1)
                    {
                        line.Add(new PointF(V3Lon, V3Lat));
                    }
                    if (V1 > 2)
                    {
                        line.Add(new PointF(V4Lon, V4Lat));
                    }
                    if (V1 > 3)
                    {
                        line.Add(new PointF(V5Lon, V5Lat));
                    }
                    if (V1 > 4)
                    {
                        line.Add(new PointF(V6Lon, V6Lat));
                    }
                    if (V1 > 5)
                    {
                        line.Add(new PointF(V7Lon, V7Lat));
                    }
                    bounds = SituationalAwareness.GetLocationBounds(line);
                    break;
                default:
                    break;
            }
            return bounds;
        }
    }
}
