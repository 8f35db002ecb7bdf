/*
 * XML model of a tracker list: a "root" whose "trackers" element holds "tracker" items, each
 * keeping its identifying data and any error as attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    [XmlRoot("root")]
    public class TrackerInfoList
    {
        #region Properties
        [XmlArray("trackers")]
        [XmlArrayItem("tracker")]
        public List<TrackerInfo> Trackers { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Trackers is not initialised here, so it stays null until set or deserialised.
        /// </summary>
        public TrackerInfoList()
        {
        }
        #endregion
    }

    [XmlRoot("tracker")]
    public class TrackerInfo
    {
        #region Properties

        [XmlAttribute("error")]
        public string Error { get; set; }

        [XmlAttribute("imei")]
        public string Imei { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("phone")]
        public string Phone { get; set; }
        #endregion
    }

}
