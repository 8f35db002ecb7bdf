/*
 * Holds on/off switches for the order of battle and converts them to and from XML for storage in
 * settings. XmlSerializer builds instances through the parameterless constructor, which applies
 * ResetToDefaults, so values missing from stored XML keep their defaults. GetPlatformFilter and
 * SetPlatformFilter map an enum onto the matching switch, and GetBdaFilter and SetBdaFilter do the
 * same for a numeric code. Deserialize falls back to the defaults, and writes them back to
 * SettingsManager.OrbatFilter, when the stored text is empty or cannot be read.
 */
using Garvelin.Common;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Garvelin.Core
{
    [Serializable()]
    public class OrbatFilter
    {
        public bool InstrumentationFilter { get; set; }

        public bool OutOfCommsFilter { get; set; }

        public bool CallsignFilter { get; set; }

        /// <summary>
        /// These are read and written by enum value through GetPlatformFilter and
        /// SetPlatformFilter.
        /// </summary>
        public bool PlatformFilterAircraft { get; set; }
        public bool PlatformFilterEquipment { get; set; }
        public bool PlatformFilterMilan { get; set; }
        public bool PlatformFilterPersonnel { get; set; }
        public bool PlatformFilterVehicle { get; set; }
        public bool PlatformFilterStandalone { get; set; }

        public bool PlatformFilterWeapon { get; set; }

        /// <summary>
        /// GetBdaFilter and SetBdaFilter address these as codes 0 to 7, in the order declared here.
        /// </summary>
        public bool BdaFilterAlive { get; set; }
        public bool BdaFilterKkill { get; set; }
        public bool BdaFilterMkill { get; set; }
        public bool BdaFilterDMkill { get; set; }
        public bool BdaFilterCkill { get; set; }
        public bool BdaFilterFkill { get; set; }
        public bool BdaFilterCheatKill { get; set; }
        public bool BdaFilterWounded { get; set; }

        #region Event Filters
        public bool IndirectExecuting { get; set; }
        public bool IndirectCompleted { get; set; }
        public bool ObstacleActive { get; set; }
        public bool ObstacleInactive { get; set; }
        public bool NbcDeleted { get; set; }
        public bool NbcPlanned { get; set; }
        public bool NbcActive { get; set; }
        public bool NbcCompleted { get; set; }
        #endregion
        public bool PlayerFilter { get; set; }

        // layer filters
        public bool ControlMeasureFilter { get; set; }

        public bool IndirectFireFilter { get; set; }
        public bool ObstacleFilter { get; set; }
        public bool NbcFilter { get; set; }


        public OrbatFilter()
        {
            ResetToDefaults();
        }

        /// <summary>
        /// Every switch defaults to on except OutOfCommsFilter and the event switches for
        /// completed, inactive and deleted states. The constructor calls this, so deserialized
        /// objects start from these values.
        /// </summary>
        public void ResetToDefaults()
        {
            InstrumentationFilter = true;
            OutOfCommsFilter = false;
            CallsignFilter = true;
            PlatformFilterAircraft = true;
            PlatformFilterEquipment = true;
            PlatformFilterMilan = true;
            PlatformFilterPersonnel = true;
            PlatformFilterVehicle = true;
            PlatformFilterStandalone = true;
            PlatformFilterWeapon = true;
            // BDA
            BdaFilterAlive = true;
            BdaFilterKkill = true;
            BdaFilterMkill = true;
            BdaFilterDMkill = true;
            BdaFilterCkill = true;
            BdaFilterFkill = true;
            BdaFilterCheatKill = true;
            BdaFilterWounded = true;
            PlayerFilter = true;
            // layer filters
            ControlMeasureFilter = true;
            IndirectFireFilter = true;
            ObstacleFilter = true;
            NbcFilter = true;
            // event filters
            ObstacleActive = true;
            ObstacleInactive = false;
            IndirectExecuting = true;
            IndirectCompleted = false;
            NbcDeleted = false;
            NbcPlanned = true;
            NbcActive = true;
            NbcCompleted = false;
        }

        /// <summary>
        /// An enum value with no case is printed and reads as false, the same as a switch turned
        /// off.
        /// </summary>
        public bool GetPlatformFilter(PlatformType platformType)
        {
            bool platform = false;
            switch (platformType)
            {
                case PlatformType.AIRCRAFT:
                    platform = this.PlatformFilterAircraft;
                    break;
                case PlatformType.EQUIPMENT:
                    platform = this.PlatformFilterEquipment;
                    break;
                case PlatformType.MILAN:
                    platform = this.PlatformFilterMilan;
                    break;
                case PlatformType.PERSONNEL:
                    platform = this.PlatformFilterPersonnel;
                    break;
                case PlatformType.STANDALONE:
                    platform = this.PlatformFilterStandalone;
                    break;
                case PlatformType.VEHICLE:
                    platform = this.PlatformFilterVehicle;
                    break;
                case PlatformType.WEAPON:
                    platform = this.PlatformFilterWeapon;
                    break;
                default:
                    Console.WriteLine("Unknown Platform Type {0} ", platformType);
                    break;
            }
            return platform;
        }

        /// <summary>
        /// An enum value with no case is ignored without any message. Unlike SetBdaFilter, this
        /// method does not call Serialize.
        /// </summary>
        public void SetPlatformFilter(PlatformType platformType, bool value)
        {
            switch (platformType)
            {
                case PlatformType.AIRCRAFT:
                    this.PlatformFilterAircraft = value;
                    break;
                case PlatformType.EQUIPMENT:
                    this.PlatformFilterEquipment = value;
                    break;
                case PlatformType.MILAN:
                    this.PlatformFilterMilan = value;
                    break;
                case PlatformType.PERSONNEL:
                    this.PlatformFilterPersonnel = value;
                    break;
                case PlatformType.STANDALONE:
                    this.PlatformFilterStandalone = value;
                    break;
                case PlatformType.VEHICLE:
                    this.PlatformFilterVehicle = value;
                    break;
                case PlatformType.WEAPON:
                    this.PlatformFilterWeapon = value;
                    break;
            }
        }

        /// <summary>
        /// Codes 0 to 7 map in declaration order from Alive to Wounded; for example, 3 reads
        /// BdaFilterDMkill. Any other code is printed and returns false.
        /// </summary>
        public bool GetBdaFilter(byte bda)
        {
            bool result = false;
            switch (bda)
            {
                case 0:
                    result = BdaFilterAlive;
                    break;
                case 1:
                    result = BdaFilterKkill;
                    break;
                case 2:
                    result = BdaFilterMkill;
                    break;
                case 3:
                    result = BdaFilterDMkill;
                    break;
                case 4:
                    result = BdaFilterCkill;
                    break;
                case 5:
                    result = BdaFilterFkill;
                    break;
                case 6:
                    result = BdaFilterCheatKill;
                    break;
                case 7:
                    result = BdaFilterWounded;
                    break;
                default:
                    Console.WriteLine("Unknown BDA Type {0} ", bda);
                    break;
            }
            return result;
        }

        /// <summary>
        /// A code outside 0 to 7 changes nothing.
        /// </summary>
        public void SetBdaFilter(byte bda, bool value)
        {
            switch (bda)
            {
                case 0:
                    BdaFilterAlive = value;
                    break;
                case 1:
                    BdaFilterKkill = value;
                    break;
                case 2:
                    BdaFilterMkill = value;
                    break;
                case 3:
                    BdaFilterDMkill = value;
                    break;
                case 4:
                    BdaFilterCkill = value;
                    break;
                case 5:
                    BdaFilterFkill = value;
                    break;
                case 6:
                    BdaFilterCheatKill = value;
                    break;
                case 7:
                    BdaFilterWounded = value;
                    break;
            }
            Serialize();
        }

        /// <summary>
        /// Writes every public read-write property. The root element is named after the class,
        /// because no XmlRoot is given. Returns null, after logging, if the serializer throws.
        /// </summary>
        public string Serialize()
        {
            string output = null;
            try
            {
                var xmlSerializer = new XmlSerializer(this.GetType());
                using (StringWriter textWriter = new StringWriter())
                {
                    xmlSerializer.Serialize(textWriter, this);
                    output = textWriter.ToString();
                }
            }
            catch (Exception e)
            {
                Logging.Instance.LogError($"Failed to serialise Orbat filter", e);
            }
            return output;
        }

        /// <summary>
        /// Empty input, or any deserialization error, gives a default instance. In both cases the
        /// defaults' XML is written to SettingsManager.OrbatFilter, so that setting no longer holds
        /// the empty or unreadable text.
        /// </summary>
        public static OrbatFilter Deserialize(string data)
        {
            OrbatFilter filter;
            try
            {
                if (string.IsNullOrEmpty(data))
                {
                    filter = new OrbatFilter();
                    SettingsManager.OrbatFilter = filter.Serialize();
                }
                else
                {
                    // XmlSerializer skips elements that match no property, and properties with no
                    // element keep the constructor's defaults. Stored text written with a
                    // different set of switches therefore still loads.
                    var xmlSerializer = new XmlSerializer(typeof(OrbatFilter));
                    using (StringReader textReader = new StringReader(data))
                    {
                        filter = (OrbatFilter)xmlSerializer.Deserialize(textReader);
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Instance.LogError($"Failed to deserialise Orbat filter", e);
                filter = new OrbatFilter();
                SettingsManager.OrbatFilter = filter.Serialize();
            }
            return filter;
        }
    }
}
