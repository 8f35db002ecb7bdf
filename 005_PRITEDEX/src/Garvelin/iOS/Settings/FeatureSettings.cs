/*
 * Reads a feature configuration XML file into three lists: enum-named features to enable,
 * enum-named features to disable, and richer special features built from the children of
 * SpecialFeatures elements. ParseFeaturesXMLfile makes one pass over the document per list. It
 * skips entries that fail to parse and entries already in the list. Special entries go through the
 * FromXElement extension, which runs XmlSerializer on each element, so their XML shape is the
 * public properties of the matching class. LaunchUrlWithRouteFeature also turns a route into a
 * launch URL by filling its per-waypoint template with each waypoint's values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using Garvelin.Common;
using Garvelin.Core;
using System.Xml.Linq;

namespace Garvelin.iOS.Settings
{
	public class FeatureSettings
	{      
		/// <summary>
		/// Lists start empty, so callers can read them even when the file names no features.
		/// </summary>
		public FeatureSettings()
		{
			DisabledFeatures = new List<AppFeature>();
            EnabledFeatures = new List<EnableFeature>();
            SpecialFeatures = new List<AdvancedFeature>();
        }

		#region Public Features List

		public List<AppFeature> DisabledFeatures { get; private set; } // list of features that are disabled
		public List<EnableFeature> EnabledFeatures { get; private set; }// list of features that are enabled

        // list of special features that are not part of the AppFeature enum
        [System.Xml.Serialization.XmlArray("SpecialFeatures")]
		[System.Xml.Serialization.XmlArrayItem("ToolbarLaunchButtonFeature", typeof(ToolbarLaunchButtonFeature))]
		[System.Xml.Serialization.XmlArrayItem("MapLaunchButtonFeature", typeof(MapLaunchButtonFeature))]
		[System.Xml.Serialization.XmlArrayItem("LaunchUrlWithRouteFeature", typeof(LaunchUrlWithRouteFeature))]
        [System.Xml.Serialization.XmlArrayItem("JourneyLogExportFormatFeature", typeof(JourneyLogExportFormatFeature))]
        public List<AdvancedFeature> SpecialFeatures { get; private set; }
		#endregion

		/// <summary>
		/// Returns null when the file does not exist. If the file exists but is not well-formed
		/// XML, XDocument.Load throws and the exception reaches the caller.
		/// </summary>
		public static FeatureSettings ParseFeaturesXMLfile ( string xmlFile)
        {
            if (File.Exists(xmlFile))
            {
                var fSettings = new FeatureSettings();


                var featureConfigsXDocument = XDocument.Load(xmlFile);


                // Descendants matches EnableFeature elements at any depth. Enum.TryParse is
                // case-sensitive here and also accepts numeric text, so "3" parses even if no
                // member has that value. Text that fails to parse is silently dropped.
                foreach (var element in featureConfigsXDocument.Descendants("EnableFeature"))
                {
                    EnableFeature feature;
                    if (Enum.TryParse(element.Value, out feature))
                    {
                        // Contains on an enum list compares values, so a feature listed twice is
                        // stored once.
                        if (!fSettings.EnabledFeatures.Contains(feature))
                        {
                            fSettings.EnabledFeatures.Add(feature);
                        }
                    }
                }
                


                // parse the disabled features into a list
                foreach (var element in featureConfigsXDocument.Descendants("AppFeature"))
                {
                    AppFeature appFeature;
                    if (Enum.TryParse (element.Value, out appFeature))
                    {
                        if (!fSettings.DisabledFeatures.Contains(appFeature))
                        {
                            fSettings.DisabledFeatures.Add(appFeature);
                        }
                    }
                }

                //looks for special feature settings and adds these to the list
                foreach (var element in featureConfigsXDocument.Descendants("SpecialFeatures").Elements())
                {
                    // XName.ToString puts a namespace in braces ahead of the local name, so a
                    // namespaced element matches no case and, like any unknown name, is ignored.
                    switch (element.Name.ToString())
                    {
                        
                        case "ToolbarLaunchButtonFeature":
                            // FromXElement needs the element name to equal the class name, which
                            // is why each case label matches its type. A null result is skipped,
                            // while a malformed element throws and aborts the whole parse.
                            var toolbarButtonFeature = element.FromXElement<ToolbarLaunchButtonFeature>();
                            if (toolbarButtonFeature != null)
                            {
                                if (!fSettings.SpecialFeatures.Contains(toolbarButtonFeature))
                                {
                                    fSettings.SpecialFeatures.Add(toolbarButtonFeature);
                                }
                            }
                            break;

                        case "MapLaunchButtonFeature":
                            var mapButtonFeature = element.FromXElement<MapLaunchButtonFeature>();
                            if (mapButtonFeature != null)
                            {
                                if (!fSettings.SpecialFeatures.Contains(mapButtonFeature))
                                {
                                    fSettings.SpecialFeatures.Add(mapButtonFeature);
                                }
                            }
                            break;

                        case "LaunchUrlWithRouteFeature":
                            var launchUrlFeature = element.FromXElement<LaunchUrlWithRouteFeature>();
                            if (launchUrlFeature != null)
                            {
                                if (!fSettings.SpecialFeatures.Contains(launchUrlFeature))
                                {
                                    fSettings.SpecialFeatures.Add(launchUrlFeature);
                                }
                            }
                            break;

						case "JourneyLogExportFormatFeature":
                            var journeylogFeature = element.FromXElement<JourneyLogExportFormatFeature>();
                            // Trims only when the file has an ExportColumns element, so a feature
                            // without one keeps the defaults. Example: the defaults are 0,3,4,1,2
                            // and the file lists 2,0, so the deserialized list is 0,3,4,1,2,2,0,
                            // and removing the first five leaves 2,0. Math.Min keeps RemoveRange
                            // inside a list shorter than five.
                            if (journeylogFeature != null && journeylogFeature.ExportColumns != null && element.Element("ExportColumns") != null)
                            {
                                // the serializer keeps the constructor's default columns ahead of the configured ones
                                var defaultColumnCount = new JourneyLogExportFormatFeature().ExportColumns.Count;
                                journeylogFeature.ExportColumns.RemoveRange(0, Math.Min(defaultColumnCount, journeylogFeature.ExportColumns.Count));
                            }
                            if (journeylogFeature != null)
                            {
                                if (!fSettings.SpecialFeatures.Contains(journeylogFeature))
                                {
                                    fSettings.SpecialFeatures.Add(journeylogFeature);
                                }
                            }
                            break;

                    }//switch
                }//foreach
                 
                return fSettings;
            }

            return null; //no valid feature settings file found

        }



    }
    public static class XElementExtension
    {
        /// <summary>
        /// Builds a new XmlSerializer for T on every call and reads the element through an
        /// XmlReader. The element's name must be the root name XmlSerializer expects for T, and
        /// Deserialize errors surface as exceptions.
        /// </summary>
        public static T FromXElement<T>(this XElement xElement)
        {
            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            return (T)xmlSerializer.Deserialize(xElement.CreateReader());
        }
    }

    public class JourneyLogExportFormatFeature : AdvancedFeature
    {
        public JourneyLogExportFormatFeature()
        {
            // Default column order when the file gives none. ParseFeaturesXMLfile creates a fresh
            // instance to count these defaults, so changing this list also changes how many
            // leading items it trims.
            ExportColumns = new List<int> {0, 3, 4, 1, 2 };
            // Default format string; an ExportDateTimeFormat element in the XML replaces it.
            ExportDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        }
        public List<int> ExportColumns { get; set; }
        public string ExportDateTimeFormat { get; set; }
    }

    public class LaunchUrlWithRouteFeature :  AdvancedFeature
    {
        /// <summary>
        /// Placeholder tokens in WaypointFormat; every occurrence is replaced, in the order of the
        /// Replace calls in BuildLaunchUrl.
        /// </summary>
        const string LatitudeKey = "LATITUDE";
        const string LongitudeKey = "LONGITUDE";
        const string AltitudeMetresKey = "ALTITUDE_METRES";
        const string AltitudeFeetKey = "ALTITUDE_FEET";
        const string WaypointNameKey = "NAME";
        const string ArrivalTimeKey = "ARRIVAL_TIME";

        public LaunchUrlWithRouteFeature()
        {
        }

        public string Title { get; set; }

        public string Url { get; set; }

        public string WaypointFormat { get; set; }

        public string WaypointSeparator { get; set; }

        /// <summary>
        /// Starts with Url and appends WaypointFormat once per waypoint, with WaypointSeparator
        /// only between waypoints, so an empty route yields Url alone. Example: Url "x?", format
        /// "LATITUDE,LONGITUDE", separator ";" and waypoints at (1.5, 2) and (3, -4) give
        /// "x?1.5,2;3,-4".
        /// </summary>
        public string BuildLaunchUrl(Components.Common.Route route, DateTime? targetArrivalTime, Components.Common.Speed cruiseSpeed, Components.Common.Volume fuelBurn, TimeSpan startupTaxiTakeoffTime, Func<int, DateTime> getWaypointArrivalTime)
        {
            var builder = new System.Text.StringBuilder();


            builder.Append(this.Url);

            var routePath = route;

            for (int i = 0; i < routePath.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(this.WaypointSeparator);
                }


                var waypoint = routePath[i];

                // The callback runs for each index even when targetArrivalTime is null; in that
                // case ARRIVAL_TIME becomes empty, otherwise 14 digits from year to second.
                // HttpUtility.UrlEncode turns spaces in the name into '+', and a null name becomes
                // empty.
                var waypointArrivalTime = getWaypointArrivalTime (i);
              
                // Numbers are formatted with the invariant culture, so the decimal separator is
                // always a dot. Only the name is URL-encoded.
                var urlTemplate = this.WaypointFormat
                                      .Replace(LatitudeKey, waypoint.Location.Latitude.ToString(CultureInfo.InvariantCulture))
                                      .Replace(LongitudeKey, waypoint.Location.Longitude.ToString(CultureInfo.InvariantCulture))
                                      .Replace(AltitudeMetresKey, waypoint.Location.AltitudeMetres.ToString(CultureInfo.InvariantCulture))
                                      .Replace(AltitudeFeetKey, waypoint.Location.AltitudeDistance.Feet.ToString(CultureInfo.InvariantCulture))
                                      .Replace(WaypointNameKey, waypoint!=null && waypoint.Name!=null? System.Web.HttpUtility.UrlEncode(waypoint.Name) : "")
                                      .Replace(ArrivalTimeKey, targetArrivalTime == null? "": waypointArrivalTime.ToString("yyyyMMddHHmmss"));



                builder.Append(urlTemplate);
            }


            return builder.ToString();
        }
    }

    /// <summary>
    /// URL and icon, read by XmlSerializer from child elements of the same names.
    /// </summary>
    public class MapLaunchButtonFeature : AdvancedFeature
    {
        public MapLaunchButtonFeature()
        { }
        public string Url { get; set; }
        public string Icon { get; set; }
    }

    /// <summary>
    /// URL, title and icon, read by XmlSerializer from child elements of the same names.
    /// </summary>
    public class ToolbarLaunchButtonFeature : AdvancedFeature
    {
        public ToolbarLaunchButtonFeature()
        { }
        public string Url { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
    }
}
