/*
 * Builds plain-text, localized descriptions of map waypoints, choosing a formatter from the
 * waypoint's Type. Each formatter appends "label : value" lines ending in CRLF to one shared
 * StringBuilder, and looks up every label through VocabularyService.Instance.GetText. Airfields
 * are loaded by id from AirfieldService and get sections for general info, communications grouped
 * by frequency type, runways and fuels. The static constructor runs the navaid importer first
 * whenever its output file is missing.
 */
using System.Collections.Generic;
using System.Text;
using PRITEDEX.Freedom.DataAccess.Navaids;
using PRITEDEX.Freedom.Settings;
using Garvelin.Components.Common;
using System.IO;
using Garvelin.Vector.Domain;
using System;

namespace PRITEDEX.Freedom.Service
{
    public static class WaypointService
    {
        /// <summary>
        /// Runs once, before the first use of any member. If the importer's output path under
        /// VectorDataDirectory has no file, Import builds it, and the using block disposes the
        /// importer even if Import throws. An exception here leaves the whole type unusable,
        /// because later calls raise TypeInitializationException.
        /// </summary>
        static WaypointService()
        {
            if (!File.Exists(NavaidVectorDataImporter.GetOutputPath(SystemSettings.Current.VectorDataDirectory)))
            {
                using (NavaidVectorDataImporter importer = new NavaidVectorDataImporter(SystemSettings.Current.VectorDataDirectory))
                {
                    importer.Import();
                }
            }
        }

        /// <summary>
        /// Gets more detailed information about the given waypoint.
        /// </summary>
        public static string GetDetailedInfo(Waypoint waypoint)
        {
            StringBuilder builder = new StringBuilder();
            
            // just to be sure...
            if (waypoint == null) return string.Empty;

            if (waypoint != null)
            {
                // The branch is chosen from Type, not from the runtime class. The "as" casts below
                // depend on Type matching the interface the object actually implements.
                switch (waypoint.Type)
                {
                    case WaypointType.Standard:
                        CreateWaypointDetails(builder, waypoint);
                        break;
                    case WaypointType.Airfield:
                        // Only the id is passed, so airfield details come from AirfieldService
                        // rather than from the waypoint object. An unknown id appends nothing, and
                        // the result is an empty string.
                        CreateAirfieldDetails(builder, waypoint.Id);
                        break;
                    case WaypointType.VRP:
                        CreateVisualReferenceDetails(builder, waypoint as IVisualReferencePoint);
                        break;
                    case WaypointType.Postcode:
                        CreatePostcodeDetails(builder, waypoint as IPostcode);
                        break;
                    case WaypointType.NavigationAid:
                        // The cast to NAVAID selects the NAVAID overload rather than the
                        // VectorWrapper one.
                        CreateNavaidDetails(builder, waypoint as NAVAID);
                        break;
                    // Unrecognised types return an empty string rather than a partial description.
                    default:
                        return string.Empty;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Reads names and frequency from WrappedEntity and the position from the first element of
        /// GetAllPoints. The wrapper must therefore hold at least one point.
        /// </summary>
        public static void CreateNavaidDetails(StringBuilder builder, VectorWrapper<NavaidDefinition> navaid)
        {
            var vocabularyService = VocabularyService.Instance;

            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Name"), navaid.WrappedEntity.Name));
            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Abbreviation"), navaid.WrappedEntity.NameAbbr));
            // The "000.000" format pads to three integer digits and three decimals: 113.9 becomes
            // "113.900" and 9.5 becomes "009.500".
            builder.Append(string.Format("{0} : {1:000.000}\r\n", vocabularyService.GetText("Frequency"), navaid.WrappedEntity.Frequency));
            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Latitude"), navaid.GetAllPoints()[0].Latitude));
            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Longitude"), navaid.GetAllPoints()[0].Longitude));
        }

        /// <summary>
        /// The Identification property serves as the abbreviation, and the position comes from the
        /// single Location.
        /// </summary>
        public static void CreateNavaidDetails(StringBuilder builder, NAVAID navaid)
        {
            var vocabularyService = VocabularyService.Instance;

            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Name"), navaid.Name));
            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Abbreviation"), navaid.Identification));
            builder.Append(string.Format("{0} : {1:000.000}\r\n", vocabularyService.GetText("Frequency"), navaid.Frequency));
            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Latitude"), navaid.Location.Latitude));
            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Longitude"), navaid.Location.Longitude));
        }

        
        public static void CreatePostcodeDetails(StringBuilder builder, IPostcode postcode)
        {
            var vocabularyService = VocabularyService.Instance;

            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Postcode"), postcode.Name));
            // The Country enum name is itself used as a vocabulary key, so the country name is
            // shown translated, like the labels.
            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Country"), vocabularyService.GetText(postcode.Country.ToString())));
            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Latitude"), postcode.Location.Latitude));
            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Longitude"), postcode.Location.Longitude));
        }

        public static void CreateVisualReferenceDetails(StringBuilder builder, IVisualReferencePoint point)
        {
            var vocabularyService = VocabularyService.Instance;

            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Name"), point.WaypointName));
            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Identity"), point.Identity));
            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Latitude"), point.Location.Latitude));
            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Longitude"), point.Location.Longitude));
        }

        /// <summary>
        /// Standard waypoints show only their name and coordinates.
        /// </summary>
        public static void CreateWaypointDetails(StringBuilder builder, Waypoint waypoint)
        {
            var vocabularyService = VocabularyService.Instance;

            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Name"), waypoint.Name));
            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Latitude"), waypoint.Location.Latitude));
            builder.Append(string.Format("{0} : {1}\r\n", vocabularyService.GetText("Longitude"), waypoint.Location.Longitude));
        }

        /// <summary>
        /// Creates a detailed description about the given airfield, including comms, fuel, PMI, runways etc.
        /// </summary>
        static void CreateAirfieldDetails([NotNull] StringBuilder builder, int airfieldId)
        {
            // When GetAirfield returns null, nothing is appended and the caller gets an empty
            // string.
            Airfield airfield = AirfieldService.Instance.GetAirfield(airfieldId);
            if (airfield != null)
            {
                var vocabularyService = VocabularyService.Instance;

                builder.Append(vocabularyService.GetText("AirportInfoWindow._lblGeneralInfoTitle"));
                builder.Append("\r\n");
                builder.Append(string.Format(" {0} {1}\r\n", airfield.Name, airfield.Code));
                builder.Append(string.Format(" {0} {1}\r\n", vocabularyService.GetText("AirportInfoWindow._lblNearCity"), airfield.NearCity));

                // Converts the stored metres for the feet figure. For example, 100 m gives " 100 m
                // (328 ft)" with F0 rounding. No newline follows, so the next line begins with
                // "\r\n".
                Distance distance = new Distance(airfield.Location.AltitudeMetres, DistanceUnit.Metres);
                builder.Append(" ");
                builder.Append(vocabularyService.GetText("AirportInfoWindow._lblAirfieldAltitude"));
                builder.Append(string.Format(" {0:F0} m ({1:F0} ft)", airfield.Location.AltitudeMetres, distance.GetValue(DistanceUnit.Feet)));

                string pmiCode = airfield.PMI.ToString();
                // The PMI description key is "PMI_" plus the enum name, and the raw PMI value is
                // printed next to its translated name.
                string pmiName = vocabularyService.GetText("PMI_" + pmiCode);
                builder.Append(string.Format("\r\n {0} ({1})", airfield.PMI, pmiName));

                if (airfield.Frequencies.Count > 0)
                {
                    builder.Append("\r\n\r\n");
                    builder.Append(vocabularyService.GetText("AirportInfoWindow._lblCommunicationsTitle"));
                    builder.Append("\r\n");

                    // Holds the type of the last header printed. A header is written whenever the
                    // type changes, so grouping relies on same-type frequencies being adjacent.
                    // For example, Tower, Tower, Info, Tower prints the Tower header twice.
                    string sType = string.Empty;
                    foreach (Frequency frequency in airfield.Frequencies)
                    {
                        if (sType != frequency.Type.ToString())
                        {
                            sType = frequency.Type.ToString();
                            builder.Append(" ");
                            builder.Append(vocabularyService.GetText(frequency.Type.ToString()));
                            builder.Append("\r\n");
                        }

                        builder.Append($"\t");
                        builder.Append(frequency.Value);
                        builder.Append("\r\n");
                    }
                }
                
                // The communications block already ends with a newline, and the airfield line
                // before it does not. A single "\r\n" therefore gives a blank line after
                // communications but only a line break after the PMI line.
                if (airfield.Runways.Count > 0)
                {
                    builder.Append("\r\n");
                    builder.Append(VocabularyService.Instance.GetText("AirportInfoWindow._lblRunwaysTitle"));
                    builder.Append("\r\n");

                    foreach (Runway runway in airfield.Runways)
                    {
                        GetRunwayDetails(runway, builder);
                    }
                }
                
                // Fuels are listed on one line, each name followed by a space, with no final
                // newline.
                if (airfield.Fuel.Count > 0)
                {
                    builder.Append("\r\n");
                    builder.Append(vocabularyService.GetText("AirportInfoWindow._lblFuelsTitle"));
                    builder.Append("\r\n");
                    builder.Append(" ");

                    foreach (Fuel fuel in airfield.Fuel)
                    {
                        // The fuel name key is "Fuels." plus the enum name of the fuel type.
                        builder.Append(vocabularyService.GetText("Fuels." + fuel.Type.ToString()) + " ");
                    }
                }
            }
        }

        /// <summary>
        /// Appends a human readable line describing runway details.
        /// </summary>
        static void GetRunwayDetails(Runway runway, StringBuilder builder)
        {
            // An EndB shorter than two characters is treated as a runway with one named end, and
            // only EndA is printed.
            if (runway.EndB.Length < 2)
            {
                // Remove(0, 2) drops the first two characters of each end name. EndA must hold at
                // least two characters, or Remove throws ArgumentOutOfRangeException.
                builder.Append(string.Format(" {0} {1}\r\n", runway.EndA.Remove(0, 2), runway.Dimension));
            }
            else
            {
                // Prints both ends joined by a slash. For example, EndA "xx09" and EndB "xx27"
                // with dimension D append " 09/27 D".
                builder.Append(string.Format(" {0}/{1} {2}\r\n", runway.EndA.Remove(0, 2),
                    runway.EndB.Remove(0, 2), runway.Dimension));
            }
        }
    }
}
