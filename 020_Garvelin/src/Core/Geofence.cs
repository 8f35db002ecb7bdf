using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.IO.Serialisation;
using Garvelin.Vector;
using UIKit;

namespace Garvelin.Core
{
    /// <summary>
    /// Represents a geo-fence that can be saved in an XML file format. Compatible with the Geofence FieldSmart
    /// iOS module. Can be created from data on an MapAnnotation object for display.
    /// </summary>
    public class Geofence
    {
        #region Class constructors

        public const string FileExtension = ".geofence.xml";

        long _id;
        IList<Garvelin.Components.Common.Location> _points;
        IList<PointF> _smcPoints;

        /// <summary>
        /// The tick count of the current time becomes the id, and a new file GUID is assigned.
        /// </summary>
        public static Geofence FromAnnotation(MapAnnotation annotation)
        {
            var fence = new Geofence(DateTime.Now.Ticks);
            fence.EnsureFileRefId();
            foreach(var location in annotation.Points)
                fence.AddPoint(location);
            return fence;
        }
        
        /// <summary>
        /// Loads a fence and takes its identity from the file name. A GUID stem sets FileRefId, any
        /// other stem sets the title.
        /// </summary>
        public static Geofence FromXmlFile(string path)
        {
            var result = XmlSerialisationSupport.DeserialiseFromFile<Geofence>(path);
            // Null from the deserialiser is turned into an exception so callers never get a null
            // fence.
            if (result == null)
                throw new InvalidDataException("Failed to deserialize geofence from '" + path + "'");

            var fileName = System.IO.Path.GetFileName(path);
            if (!string.IsNullOrEmpty(fileName) && fileName.EndsWith(FileExtension, StringComparison.OrdinalIgnoreCase))
            {
                var remainder = fileName.Substring(0, fileName.Length - FileExtension.Length);
                if (Guid.TryParse(remainder, out var parsedId))
                {
                    result.FileRefId = parsedId;
                }
                else
                {
                    result.Title = remainder;
                    result.TitleFilenameStem = remainder;
                }
            }

            // Unset trigger and action values in the file fall back to Entering and MessageAlert.
            if (result.Trigger == GeofenceTrigger.ExplicitValueRequired)
            {
                result.Trigger = GeofenceTrigger.Entering;
            }

            if (result.ActionOnTriggering == GeofenceAction.ExplicitValueRequired)
            {
                result.ActionOnTriggering = GeofenceAction.MessageAlert;
            }

            return result;
        }

        public Geofence()
        {
            _points = new List<Garvelin.Components.Common.Location>();
            _smcPoints = new List<PointF>();
        }


        Geofence(long id)
        {
            _id = id;
            _points = new List<Garvelin.Components.Common.Location>();
            _smcPoints = new List<PointF>();
        }

        #endregion

        #region Properties

        [XmlIgnore]
        public string Filename
        {
            get
            {
                // Without a file GUID there is no file name, so callers get an empty string.
                if (FileRefId == Guid.Empty)
                {
                    return string.Empty;
                }

                return FileRefId.ToString("D").ToLowerInvariant() + FileExtension;
            }
        }

        [XmlIgnore]
        public string TitleFilenameStem { get; set; }

        public void SaveToXml(string path)
        {
            try
            {
                XmlSerialisationSupport.SerialiseToFile(this, path);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Geofence.SaveToXml() - could not save geofence " + ex.Message, ex);
            }
        }

        [XmlElement(Order=1)]
        public long Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [XmlIgnore]
        public Guid FileRefId { get; set; }

        #endregion

        #region Methods

        public bool IsLocationInGeofence(double latitude, double longitude)
        {
            // Point is projected so the polygon test runs in the same space as the stored
            // projected points.
            var loc = SphericalMercator.LatLonToProjection(latitude, longitude, true).ToPointF();
            // this is required as polygon doesn't take into account the poles
            return latitude > BottomLatitude && latitude < TopLatitude &&
                    longitude > LeftLongitude && longitude < RightLongitude && 
                   ShapeHelper.PolygonContains(loc, _smcPoints);
        }

        public bool IsLocationInGeofence(double latitude, double longitude, float altitudeMetres)
        {
            if (!IsAltitudeInGeofence(altitudeMetres))
                return false;
            
           return IsLocationInGeofence(latitude, longitude);
        }

        private bool IsAltitudeInGeofence(float altitudeMetres)
        {
            // Equal limits, including both zero, switch off the altitude check. Otherwise both
            // bounds are inclusive.
            if (LowerLimitMetres == UpperLimitMetres)
                return true; //don't consider altitude
            return altitudeMetres >= LowerLimitMetres && altitudeMetres <= UpperLimitMetres;
        }
        #endregion

        #region Properties

        [XmlIgnore]
        public double TopLatitude
        {
            get;
            private set;
        }

        [XmlIgnore]
        public double BottomLatitude
        {
            get;
            private set;
        }

        [XmlIgnore]
        public double LeftLongitude
        {
            get;
            private set;
        }

        [XmlIgnore]
        public double RightLongitude
        {
            get;
            private set;
        }

        /// <summary>
        /// Provides a serialisable list of the bounding points for this geofence. Not intended for direct modification by
        /// the client, and not useful as a list of points that defines the geofence.
        /// </summary>
        /// <value>The serialisable points.</value>
        [XmlElement(Order=2)]
        public string SerialisablePoints
        {
            // Written as "lat,lon" pairs joined by '|', in invariant culture so decimal points
            // survive any locale.
            get
            {
                var result = new StringBuilder();

                for(int i = 0; i < _points.Count; i++)
                {
                    if (i > 0)
                        result.Append('|');
                    var location = _points[i];
                    result.Append(location.Latitude.ToString(CultureInfo.InvariantCulture));
                    result.Append(',');
                    result.Append(location.Longitude.ToString(CultureInfo.InvariantCulture));
                }

                return result.ToString();
            }
            set
            {
                // Setting replaces all points. Entries without exactly two parts, or with invalid
                // coordinates, are skipped, but a malformed number makes Parse throw. The bounds
                // are not reset, so old extremes can stay.
                var points = value.Split('|');
                _points = new List<Garvelin.Components.Common.Location>();
                _smcPoints = new List<PointF>();

                foreach (var pointSpec in points)
                {
                    var bits = pointSpec.Trim().Split(',');
                    if (bits.Length == 2)
                    {
                        var latitude = double.Parse(bits[0], CultureInfo.InvariantCulture);
                        var longitude = double.Parse(bits[1], CultureInfo.InvariantCulture);
                        if (Garvelin.Components.Common.Location.IsValidLocation(latitude, longitude))
                            AddPoint(latitude, longitude);
                    }
                }
            }
        }

        public void AddPoint(Garvelin.Components.Common.Location location)
        {
            AddPoint(location.Latitude, location.Longitude);
        }

        public void AddPoint(double latitude, double longitude)
        {
            // A zero bound counts as unset, so a real 0 latitude or longitude edge gets replaced
            // by the next point.
            if (latitude > TopLatitude || TopLatitude == 0)
                TopLatitude = latitude;
            if (latitude < BottomLatitude || BottomLatitude == 0)
                BottomLatitude = latitude;
            if (longitude > RightLongitude || RightLongitude == 0)
                RightLongitude = longitude;
            if (longitude < LeftLongitude || LeftLongitude == 0)
                LeftLongitude = longitude;

            // Altitude is stored as 0; only the altitude limits take part in height checks.
            _points.Add(new Garvelin.Components.Common.Location(latitude, longitude, 0f));
            _smcPoints.Add(SphericalMercator.LatLonToProjection(latitude, longitude, true).ToPointF());
        }

        [XmlIgnore]
        public IList<Garvelin.Components.Common.Location> Points
        {
            get { return _points; }
        }

        /// <summary>
        /// Only the point lists are cleared; the bounding box keeps its old values.
        /// </summary>
        public void ClearPoints()
        {
            _points.Clear();
            _smcPoints.Clear();
        }

        /// <summary>
        /// The title of the geofence, used for display on the map, as the title in the alert text and it's
        /// filename (without path or extension) as well. Can be used to construct final display text - by
        /// using the Details semantic macro.
        /// </summary>
        /// <value>The title.</value>
        [XmlElement(Order=3)]
        public string Title { get; set; }

        /// <summary>
        /// Allows title to be overridden by the user.
        /// </summary>
        /// <value>The display title.</value>
        [XmlElement(Order=4)]
        public string DisplayTitle { get; set; }

        /// <summary>
        /// General custom text that a user can set to be inserted in the alert message
        /// </summary>
        /// <value>The display text.</value>
        [XmlElement(Order=5)]
        public string DisplayText { get; set; }
        
        /// <summary>
        /// A non-empty user title wins over the file title.
        /// </summary>
        public string GetTitle()
        {
            if (!string.IsNullOrEmpty(DisplayTitle))
                return DisplayTitle;
            return Title;
        }

        /// <summary>
        /// Determines what action will be taken when the geo-fence is triggered.
        /// </summary>
        /// <value>The action on triggering.</value>
        [XmlElement(Order=6)]
        public GeofenceAction ActionOnTriggering { get; set; }

        /// <summary>
        /// Indicates whether the geofence is triggered "Always", on "Entering" or on "Exiting".
        /// </summary>
        /// <value>The trigger.</value>
        [XmlElement(Order=7)]
        public GeofenceTrigger Trigger { get; set; }

        /// <summary>
        /// Lower limit position filter in metres. Set to less than the UpperLimitMetres to enable checking
        /// that the device's current position is lower than this. Use with the UpperLimitMetres to set the
        /// bottom and top of a volume, otherwise the geofence will operate on a 2-dimensional area.
        /// </summary>
        /// <value>The lower limit metres.</value>
        [XmlElement(Order=8)]
        public float LowerLimitMetres{ get; set; }

        /// <summary>
        /// Upper limit position filter in metres. Set to greater than the LowerLimitMetres to enable checking
        /// that the device's current position is higher than this. Use with the LowerLimitMetres to set the
        /// bottom and top of a volume, otherwise the geofence will operate on a 2-dimensional area.
        /// </summary>
        /// <value>The upper limit metres.</value>
        [XmlElement(Order=9)]
        public float UpperLimitMetres{ get; set; }

        /// <summary>
        /// Indicates whether this geo-fence is disabled or not. Disabled geofences will not
        /// be used to generate alerts for their area. Not persistent - so geo-fences are enabled
        /// upon reload.
        /// </summary>
        /// <value>The disabled.</value>
        [XmlIgnore]
        public bool Disabled { get; set; }

        /// <summary>
        /// Indicates that one of our breachable triggers has been hit and an alert has been thrown
        /// </summary>
        /// <value><c>true</c> if breached; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool Breached { get; set; }

        #endregion

        /// <summary>
        /// Assigns a file GUID only once, so an existing file name never changes.
        /// </summary>
        public void EnsureFileRefId()
        {
            if (FileRefId == Guid.Empty)
            {
                FileRefId = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Hash follows the file GUID, then the title, then object identity. Equals is not
        /// overridden, so equality stays by reference.
        /// </summary>
        public override int GetHashCode()
        {
            if (FileRefId != Guid.Empty)
            {
                return FileRefId.GetHashCode();
            }

            if (Title != null)
            {
                return Title.GetHashCode();
            }

            return base.GetHashCode();
        }
    }
}
