/*
 * Settings section for location handling: breadcrumb saving and lifetime, which location sources
 * to log, and whether trackers register as users. The port numbers are excluded from the XML file.
 */
using System;
using System.Xml.Serialization;

namespace ThunderCloudServiceHost
{
    [Serializable]
    public class LocationSettings : ServiceSettings
    {
        [Flags]
        public enum LogFlags
        {
            PandaLocation = 0x01,
            TrackerLocation = 0x02,
            NmeaLocation = 0x04,
        }

        /// <summary>
        /// Because of XmlIgnore this is never saved, so after loading it stays 0 until code sets
        /// it.
        /// </summary>
        [XmlIgnore]
        public int LocationPort
        { get; set; }

        [XmlIgnore]
        public int LocationUdpPort
        { get; set; }

        [XmlIgnore]
        public int GarvelinUdpPort
        { get; set; }

        [XmlIgnore]
        public int NmeaUdpPort
        { get; set; }

        public bool SaveBreadcrumbs
        { get; set; }

        public int BreadcrumbLife
        { get; set; }

        public LogFlags Flags
        { get; set; }

        public bool RegisterTrackersAsUsers
        { get; set; }

        public LocationSettings()
        {
            BreadcrumbLife = 20;
            // All three log flags are on by default, giving 0x07.
            Flags = LogFlags.PandaLocation | LogFlags.TrackerLocation | LogFlags.NmeaLocation;
        }
    }
}
