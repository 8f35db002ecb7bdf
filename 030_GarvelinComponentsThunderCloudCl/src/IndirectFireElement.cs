/*
 * Describes one indirect-fire target area, read from XML, placed at Lat/Lon and shaped by
 * AreaType. GetBoundingRect turns the area into a lon/lat rectangle through CalculationService and
 * the SituationalAwareness helpers. The meaning of V1 and V2 depends on AreaType: a radius for a
 * circle, a diagonal length for a rectangle, and width and height for an ellipse. Orientation is
 * converted from mils before use.
 */
using Garvelin.Components.Common;
using System.Drawing;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class IndirectFireElement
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
        [XmlAttribute("ordnance")]
        public int Ordnance { get; set; }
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
        /// Not serialized. The constructor sets it to false.
        /// </summary>
        [XmlIgnore]
        public bool Filtered { get; set; }

        public IndirectFireElement()
        {
            Filtered = false;
        }

        public RectangleF GetBoundingRect()
        {
            // Any AreaType other than 0 to 2 keeps this zero-size rectangle at the centre.
            RectangleF bounds = new RectangleF(Lon, Lat, 0, 0);
            switch(AreaType)
            {
                case 0: // Circle
                    // V1 is treated as a radius in metres, so the box is 2×V1 on each side.
                    bounds = SituationalAwareness.GetLocationBounds(
                        new Location(Lat, Lon), V1);
                    break;
                case 1: // Rectangle
                    // For a rectangle, V1 is the full diagonal. Two corners are projected V1/2
                    // metres from the centre, one along the orientation bearing and one opposite
                    // it. V2 is not used.
                    float fOrient = CalculationService.MilsToDegrees(Orientation);
                    Distance diag = new Distance(V1 / 2f, DistanceUnit.Metres);
                    Location loc = new Location(Lat, Lon);
                    Location neTarg = CalculationService.PointAtBearingFrom(loc,
                        new Bearing(fOrient, BearingUnit.Degrees), diag);
                    Location swTarg = CalculationService.PointAtBearingFrom(loc,
                        new Bearing(180f + fOrient, BearingUnit.Degrees), diag);
                    // Min/max picks the northern/western and southern/eastern extremes from
                    // whichever projected point holds them. For example, an orientation of 0 puts
                    // both points due north and south, which gives width 0 and a height of V1
                    // metres in latitude.
                    Location nTarg = new Location(System.Math.Max(neTarg.Latitude, swTarg.Latitude),
                        System.Math.Min(neTarg.Longitude, swTarg.Longitude));
                    Location sTarg = new Location(System.Math.Min(neTarg.Latitude, swTarg.Latitude),
                        System.Math.Max(neTarg.Longitude, swTarg.Longitude));
                    // X is the western longitude and Y is the southern latitude, matching what the
                    // list-based GetLocationBounds returns.
                    bounds = new RectangleF((float)nTarg.Longitude, (float)sTarg.Latitude, 
                        (float)(sTarg.Longitude - nTarg.Longitude), 
                        (float)(nTarg.Latitude - sTarg.Latitude));
                    break;
                case 2: // Ellipse
                    // V1 is the width, V2 the height, and the orientation in mils is converted to
                    // the degrees the helper expects.
                    bounds = SituationalAwareness.GetLocationBounds(new Location(Lat, Lon),
                        V1, V2, CalculationService.MilsToDegrees(Orientation));
                    break;
                default:
                    break;
            }
            return bounds;
        }
    }
}
