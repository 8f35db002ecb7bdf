/*
 * Describes one drawn control measure (a shape code, styling values, an optional extension with
 * size data and a list of lat/lon vertices) as XML. GetBoundingRect picks a bounds calculation by
 * the Command code and passes the result to the static helpers in SituationalAwareness.
 * GenerateUniqueId hashes the XML form of the whole object, so any serialized field change gives a
 * new id. Filtered is kept out of the XML and so out of that hash.
 */
using Garvelin.Components.Common;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class ControlMeasure
    {
        [XmlAttribute("planid")]
        public int PlanId { get; set; }
        [XmlAttribute("fonttype")]
        public byte FontType;
        [XmlAttribute("fontsize")]
        public byte FontSize;
        [XmlAttribute("command")]
        public int Command { get; set; }
        [XmlAttribute("pointcount")]
        public int PointCount { get; set; }
        [XmlAttribute("linewidth")]
        public int LineWidth { get; set; }
        [XmlAttribute("rotation")]
        public int Rotation { get; set; }
        [XmlAttribute("linetype")]
        public int LineType { get; set; }
        [XmlAttribute("filltype")]
        public int FillType { get; set; }
        [XmlAttribute("fillcolour")]
        public int FillColour { get; set; }
        [XmlAttribute("colour")]
        public int Colour { get; set; }
        [XmlAttribute("status")]
        public byte Status;
    	  [XmlAttribute("echelon")]
    	  public byte Echelon;
    	  [XmlAttribute("linebuffer")]
	      public int LineBuffer;
        [XmlElement("extension")]
        public ControlMeasureExtension Extension { get; set; }
        [XmlArray("verticies"), XmlArrayItem("vertex")]
        public List<Vertex> Verticies { get; set; }
        /// <summary>
        /// Marked XmlIgnore, so it is not written to XML and does not change the value from
        /// GenerateUniqueId.
        /// </summary>
        [XmlIgnore]
        public bool Filtered { get; set; }

        public ControlMeasure ()
        {
            // Starting with an empty list keeps Verticies non-null for an object built in code.
            // GetBoundingRect still needs at least one entry.
            Verticies = new List<Vertex>();
            Filtered = false;
        }

        /// <summary>
        /// Maps the same Command codes that GetBoundingRect switches on to display names. Any code
        /// outside 1 to 17 gives "Unknown".
        /// </summary>
        public static string CommandName(int commandId)
        {
            switch (commandId)
            {
                case 1:
                    return "Arrow";
                case 2:
                    return "BigArrow";
                case 3:
                    return "Arc";
                case 4:
                    return "Circle";
                case 5:
                    return "Ellipse";
                case 6:
                    return "Line";
                case 7:
                    return "Polygon";
                case 8:
                    return "Rectange";
                case 9:
                    return "Symbol";
                case 10:
                    return "Text";
                case 11:
                    return "Character";
                case 12:
                    return "Tactical Circle";
                case 13:
                    return "Tactical Ellipse";
                case 14:
                    return "Tactical Line";
                case 15:
                    return "Tactical Line Fixed";
                case 16:
                    return "Tactical Polygon";
                case 17:
                    return "Tactical Rectangle";
                default:
                    return "Unknown";
            }
        }

        public RectangleF GetBoundingRect()
        {
            // Verticies[0] is read before the switch, so an empty vertex list throws for every
            // command. This zero-size rectangle at the first vertex is the result for Character
            // (11) and any unlisted code.
            RectangleF bounds = new RectangleF(Verticies[0].Lon, Verticies[0].Lat, 0, 0);
            switch(Command)
            {
                case 1: // Arrow
                case 2: // BigArrow
                case 6: // Line
                case 7: // Polygon
                case 8: // Rectagle
                case 14: // Tactical Line
                case 15: // Tactical Line Fixed
                case 16: // Tactical Polygon
                case 17: // Tactical Rectangle
                    // Multi-point shapes use the lon/lat box around all of their vertices, as X =
                    // Lon and Y = Lat.
                    List<PointF> arrow = new List<PointF>();
                    foreach(Vertex v in Verticies)
                    {
                        arrow.Add(new PointF(v.Lon, v.Lat));
                    }
                    bounds = SituationalAwareness.GetLocationBounds(arrow);
                    break;
                // An arc gets the box of its full circle from Extension.Radius, with no use of its
                // start or end angle. Extension must be non-null here and in the ellipse case.
                case 3: // Arc
                case 4: // Circle
                case 12: // Tactical Circle
                    bounds = SituationalAwareness.GetLocationBounds(new Location(Verticies[0].Lat, Verticies[0].Lon),
                        Extension.Radius);
                    break;
                // MajorAxis is used as the width, MinorAxis as the height and Rotation as degrees,
                // with no conversion from mils.
                case 5: // Ellipse
                case 13: // Tactical Ellipse
                    bounds = SituationalAwareness.GetLocationBounds(new Location(Verticies[0].Lat, Verticies[0].Lon),
                        Extension.MajorAxis, Extension.MinorAxis, Rotation);
                    break;
                case 9: // Symbol
                    bounds = new RectangleF(Verticies[0].Lon, Verticies[0].Lat, 0, 0);
                    break;
                // A fixed box in degrees, centred on the vertex. For example, lon 10 spans X from
                // 9.995 to 10.005, and lat 50 spans Y from 49.9975 to 50.0025.
                case 10: // Text
                    bounds = new RectangleF(Verticies[0].Lon - 0.005f,
                        Verticies[0].Lat - 0.0025f, 0.01f, 0.005f);
                    break;
            }

            return bounds;
        }

    	/// <summary>
    	/// Builds an XmlSerializer for the runtime type and hashes the serialized string. Objects
    	/// with the same serialized content get the same id. Because the id is a 32-bit string
    	/// hash, different content can still collide.
    	/// </summary>
    	public int GenerateUniqueId()
    	{
    		XmlSerializer serializer = new XmlSerializer(GetType());
    		int uniqueId = 0;
    		using (StringWriter textWriter = new StringWriter())
    		{
    			serializer.Serialize(textWriter, this);
    			uniqueId = textWriter.ToString().GetHashCode();
    		}

		    return uniqueId;
    	}
    }

    /// <summary>
    /// Holds the shape-specific sizes. GetBoundingRect reads only Radius, MajorAxis and MinorAxis
    /// from it.
    /// </summary>
    public class ControlMeasureExtension
    {
        [XmlAttribute("length")]
        public int Length { get; set; }
        [XmlAttribute("width")]
        public int Width { get; set; }
        [XmlAttribute("startangle")]
        public int StartAngle { get; set; }
        [XmlAttribute("endangle")]
        public int EndAngle { get; set; }
        [XmlAttribute("radius")]
        public int Radius { get; set; }
        [XmlAttribute("showradii")]
        public int ShowRadii { get; set; }
        [XmlAttribute("majoraxis")]
        public int MajorAxis { get; set; }
        [XmlAttribute("minoraxis")]
        public int MinorAxis { get; set; }
        [XmlAttribute("symbol")]
        public int Symbol { get; set; }
        [XmlAttribute("text")]
        public string Text { get; set; }
    }   
}
