/*
 * XML root that wraps the tracker elements in a trackers array.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    [XmlRoot("root")]
    public class TrackerInfoList
    {
        [XmlArray("trackers")]
        [XmlArrayItem("tracker")]
        public List<TrackerInfo> Trackers { get; set; }
    }
}
