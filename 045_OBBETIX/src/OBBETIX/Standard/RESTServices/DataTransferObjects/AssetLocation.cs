/*
 * Position fix for an asset, with latitude, longitude, altitude, direction, speed, elevation and
 * the time of the fix.
 */
using System;
using System.Runtime.Serialization;

namespace OBBETIX.Standard.RESTServices.DataTransferObjects
{
    public class AssetLocation
    {
        /// <summary>
        /// Asset.HasLocation treats an infinite Latitude or Longitude as no position, and
        /// Asset.GetLatitude returns 0 when the whole location is absent.
        /// </summary>
        [DataMember(Name="latitude")]
        public float Latitude { get; set; }

        [DataMember(Name="longitude")]
        public float Longitude { get; set; }

        [DataMember(Name="altitude")]
        public float Altitude { get; set; }

        [DataMember(Name="direction")]
        public float Direction { get; set; }

        [DataMember(Name="speed")]
        public float Speed { get; set; }

        [DataMember(Name="elevation")]
        public float Elevation { get; set; }

        [DataMember(Name="timeStamp")]
        public DateTime TimeStamp { get; set; }

    }
}
