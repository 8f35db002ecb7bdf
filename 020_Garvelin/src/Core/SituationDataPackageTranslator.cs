/*
 * Stateless translation from received comms packets into the app's own map objects. Each
 * FromPacket overload copies the packet's data record field by field into a new object. It decodes
 * byte-array text as UTF-8 and turns integer coordinates, held in units of one ten-millionth of a
 * degree, into float degrees. The control measure overload also calls FromControlMeasure, which
 * reads the shape-specific extension chosen by the command. Nothing is shared between calls, so
 * the methods can run in any order.
 */
using Garvelin.Components.ThunderCloud.Client;

namespace Garvelin.Core
{
    using Garvelin.ThunderCloud.LiveComms.CommsPacket;
    using System;
    using System.Text;

    public static class SituationDataPackageTranslator
    {
        /// <summary>
        /// ControlMeasure PacketFactory
        /// </summary>
        /// <param name="packet">AwesControlMeasurePacket</param>
        /// <returns>ControlMeasure</returns>
        public static ControlMeasure FromPacket(AwesControlMeasurePacket packet)
        {
            ControlMeasure Result = new ControlMeasure();
            // Ids, styling, status and echelon are copied as received, with no range checks or
            // unit conversion.
            Result.PlanId = packet.ControlMeasureData.PlanId;
            Result.Command = packet.ControlMeasureData.Command;
            Result.PointCount = packet.ControlMeasureData.PointCount;
            Result.LineWidth = packet.ControlMeasureData.LineWidth;
            Result.Rotation = packet.ControlMeasureData.Rotation;
            Result.LineType = packet.ControlMeasureData.LineType;
            Result.FillType = packet.ControlMeasureData.FillType;
            Result.FillColour = packet.ControlMeasureData.FillColour;
            Result.Colour = packet.ControlMeasureData.Colour;
            Result.FontType = packet.ControlMeasureData.FontType;
            Result.FontSize = packet.ControlMeasureData.FontSize;
            Result.Status = packet.ControlMeasureData.Status;
            Result.Echelon = packet.ControlMeasureData.Echelon;
            Result.LineBuffer = packet.ControlMeasureData.LineBuffer;
            // Built from the same record. Which extension fields get filled depends on Command, so
            // Command must match the extension object's type.
            Result.Extension = FromControlMeasure(packet.ControlMeasureData);
            // Vertices are appended in packet order, so the point order is kept. PointCount is
            // copied separately and is not compared with how many vertices arrive.
            foreach (AwesVertex vertex in packet.ControlMeasureData.VertexData)
            {
                // Casting to float before dividing makes this a floating-point division, where
                // integer division would drop the fraction. Example: Lat 515000000 gives 51.5
                // degrees. A float holds about seven significant digits, so the finest digits of
                // the fixed-point value may be rounded.
                Vertex newVert = new Vertex((float)vertex.Lat / 10000000, (float)vertex.Lon / 10000000);
                Result.Verticies.Add(newVert);
            }
            return Result;
        }

        public static IndirectFireElement FromPacket(AwesIndirectFirePacket packet)
        {
            IndirectFireElement Result = new IndirectFireElement();
            Result.MissionId = packet.IndirectFireData.MissionId;
            // Text arrives as byte arrays and is decoded as UTF-8. ForceName is trimmed of leading
            // and trailing white space, while DisplayId is kept exactly as decoded.
            Result.ForceName = Encoding.UTF8.GetString(packet.IndirectFireData.ForceName).Trim();
            Result.ForceColour = packet.IndirectFireData.Colour;
            Result.DisplayId = Encoding.UTF8.GetString(packet.IndirectFireData.DisplayId);
            Result.Status = packet.IndirectFireData.Status;
            Result.Ordnance = packet.IndirectFireData.OrdnanceKind;
            Result.AreaType = packet.IndirectFireData.AreaType;
            // Uses the same one-ten-millionth-degree scaling as the vertices. Orientation, V1 and
            // V2 below are copied unscaled.
            Result.Lat = (float)packet.IndirectFireData.Lat / 10000000;
            Result.Lon = (float)packet.IndirectFireData.Lon / 10000000;
            Result.Orientation = packet.IndirectFireData.Orientation;
            Result.V1 = packet.IndirectFireData.V1;
            Result.V2 = packet.IndirectFireData.V2;

            return Result;
        }

        public static NbcMission FromPacket(AwesNbcMissionPacket packet)
        {
            NbcMission Result = new NbcMission();
            // The packet's Id is stored as CloudId.
            Result.CloudId = packet.NbcData.Id;
            Result.Status = packet.NbcData.Status;
            Result.Agent = packet.NbcData.Agent;
            Result.Colour = packet.NbcData.Colour;
            Result.ContourType = packet.NbcData.ContourType;
            Result.Lat = (float)packet.NbcData.Lat / 10000000;
            Result.Lon = (float)packet.NbcData.Lon / 10000000;
            // Vertices are added in packet order and scaled like the centre point.
            foreach (AwesVertex vertex in packet.NbcData.VertexData)
            {
                Vertex newVert = new Vertex((float)vertex.Lat / 10000000, (float)vertex.Lon / 10000000);
                Result.Verticies.Add(newVert);
            }
            return Result;
        }

        public static Obstacle FromPacket(AwesObstaclePacket packet)
        {
            Obstacle Result = new Obstacle();
            Result.MissionId = packet.ObstacleData.MissionId;
            // Decoded the same way as the indirect fire fields: ForceName is trimmed and DisplayId
            // is not.
            Result.ForceName = Encoding.UTF8.GetString(packet.ObstacleData.ForceName).Trim();
            Result.ForceColour = packet.ObstacleData.ForceColour;
            Result.DisplayId = Encoding.UTF8.GetString(packet.ObstacleData.DisplayId);
            Result.Status = packet.ObstacleData.Status;
            Result.ObstacleType = packet.ObstacleData.ObstacleType;
            Result.AreaType = packet.ObstacleData.AreaType;
            Result.Lat = (float)packet.ObstacleData.Lat / 10000000;
            Result.Lon = (float)packet.ObstacleData.Lon / 10000000;
            // Orientation, V1 and V2 stay raw. V3 to V7 are latitude and longitude pairs, so each
            // gets the degree scaling.
            Result.Orientation = packet.ObstacleData.Orientation;
            Result.V1 = packet.ObstacleData.V1;
            Result.V2 = packet.ObstacleData.V2;
            Result.V3Lat = (float)packet.ObstacleData.V3Lat / 10000000;
            Result.V3Lon = (float)packet.ObstacleData.V3Lon / 10000000;
            Result.V4Lat = (float)packet.ObstacleData.V4Lat / 10000000;
            Result.V4Lon = (float)packet.ObstacleData.V4Lon / 10000000;
            Result.V5Lat = (float)packet.ObstacleData.V5Lat / 10000000;
            Result.V5Lon = (float)packet.ObstacleData.V5Lon / 10000000;
            Result.V6Lat = (float)packet.ObstacleData.V6Lat / 10000000;
            Result.V6Lon = (float)packet.ObstacleData.V6Lon / 10000000;
            Result.V7Lat = (float)packet.ObstacleData.V7Lat / 10000000;
            Result.V7Lon = (float)packet.ObstacleData.V7Lon / 10000000;

            return Result;
        }

        public static PlanName FromPacket(AwesPlanNamePacket packet)
        {
            PlanName Result = new PlanName();
            Result.Id = packet.PlanNameData.PlanId;
            // The plan name is decoded as UTF-8 without trimming, so any trailing characters in
            // the array stay in the string.
            Result.Name = Encoding.UTF8.GetString(packet.PlanNameData.PlanName);
            return Result;
        }

        #region Internals

        /// <summary>
        /// ControlMeasureExtensions FromPacket
        /// </summary>
        /// <param name="data">AwesControlMeasureData</param>
        /// <returns>ControlMeasureExtension</returns>
        private static ControlMeasureExtension FromControlMeasure(AwesControlMeasureData data)
        {
            ControlMeasureExtension Result = new ControlMeasureExtension();
            // Command picks which extension type is read. The cast uses 'as', so an Extension of
            // another type gives null and the next property read throws NullReferenceException.
            switch (data.Command)
            {
                // Arc copies both angles, the radius and the ShowRadii flag.
                case ControlMeasureCommands.ARC:
                    {
                        ControlMeasureExtensionArc Extension = data.Extension as ControlMeasureExtensionArc;
                        Result.StartAngle = Extension.StartAngle;
                        Result.EndAngle = Extension.EndAngle;
                        Result.Radius = Extension.Radius;
                        Result.ShowRadii = Extension.ShowRadii;
                        break;
                    }
                // FAN and CIRCLE share the circle extension, and only Radius is copied.
                case ControlMeasureCommands.FAN:
                case ControlMeasureCommands.CIRCLE:
                    {
                        ControlMeasureExtensionCircle Extension = data.Extension as ControlMeasureExtensionCircle;
                        Result.Radius = Extension.Radius;
                        break;
                    }
                // ELLIPSE and OVAL both read the major and minor axes.
                case ControlMeasureCommands.ELLIPSE:
                case ControlMeasureCommands.OVAL:
                    {
                        ControlMeasureExtensionEllipse Extension = data.Extension as ControlMeasureExtensionEllipse;
                        Result.MajorAxis = Extension.MajorAxis;
                        Result.MinorAxis = Extension.MinorAxis;
                        break;
                    }
                // RECTANGLE and SQUARE both read Length and Width.
                case ControlMeasureCommands.RECTANGLE:
                case ControlMeasureCommands.SQUARE:
                    {
                        ControlMeasureExtensionRectangle Extension = data.Extension as ControlMeasureExtensionRectangle;
                        Result.Length = Extension.Length;
                        Result.Width = Extension.Width;
                        break;
                    }
                case ControlMeasureCommands.SYMBOL:
                    {
                        ControlMeasureExtensionSymbol Extension = data.Extension as ControlMeasureExtensionSymbol;
                        Result.Symbol = Extension.Symbol;
                        break;
                    }
                // The label arrives as bytes and is decoded as UTF-8 without trimming.
                case ControlMeasureCommands.MEASUREDTEXT:
                    {
                        ControlMeasureExtensionText Extension = data.Extension as ControlMeasureExtensionText;
                        Result.Text = Encoding.UTF8.GetString(Extension.Text);
                        break;
                    }
                // Any other command returns the extension as constructed, with no fields set.
                default:
                    {
                        break;
                    }
            }
            return Result;
        }
        #endregion // Internals
    }
}
