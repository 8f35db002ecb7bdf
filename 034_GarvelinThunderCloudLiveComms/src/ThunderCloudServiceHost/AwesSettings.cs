/*
 * Settings section for the Awes service: a flag set that is persisted in the XML file, plus ports
 * and a monitor address that are kept out of it.
 */
using System;
using System.Xml.Serialization;

namespace ThunderCloudServiceHost
{
    [Serializable]
    public class AwesSettings : ServiceSettings
    {
        [Flags]
        public enum AwesFlags
        {
            LogRawPackets = 0x01,
        }

        [XmlIgnore]
        public int AwesPort
        { get; set; }

        [XmlIgnore]
        public int AwesUdpPort
        { get; set; }

        [XmlIgnore]
        public string MonitorIp
        { get; set; }

        public AwesFlags Flags
        { get; set; }

        public AwesSettings()
        {
            // Zero means no flags, so raw packet logging starts off.
            Flags = 0;
        }
    }
}
