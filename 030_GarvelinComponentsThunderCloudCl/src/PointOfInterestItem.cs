using System;
using System.Xml.Serialization;
using Garvelin.Components.Common;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// One point of interest in a PointOfInterestStore; elements are PascalCase like the store's.
    /// </summary>
    public class PointOfInterestItem
    {
        public string Id { get; set; }
        public string Title { get; set; }
        [XmlElement("Type")]
        public PointOfInterestType PoiType { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public Distance Altitude { get; set; }
        public uint ColourData { get; set; }
        public DateTime ModifiedDate { get; set; }
        public bool Deleted { get; set; }
    }
}
