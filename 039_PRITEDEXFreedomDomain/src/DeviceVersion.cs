/*
 * Describes the device the software runs on as a DeviceType value plus a WinCE 5 flag fixed at
 * construction. Instances come from the static GetDevice overloads. One matches a file name
 * against known executable names and uses the ComPort to pick the type; the other is for desktop
 * use and also records the type in the static DesktopSoftwareType, which all callers share. The Is
 * properties test the type either for one exact value or, for the range and feature checks, by
 * bitwise AND against DeviceType flags.
 */
using System;
using System.IO;
using System.Drawing;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    public class DeviceVersion
    {
        private const string FREEDOM_FILENAME_OLD = "PRITEDEX.Freedom.PocketPC.UI.exe";
        private const string FREEDOM_FILENAME_NEW = "Garvelin.Device.UI.exe";
        private const string AWARE_FILENAME = "PRITEDEX.NATS.PocketPC.UI.exe";
        public const string FASTPLAN_FILENAME = "Garvelin.FastPlan.exe";
        public const string MISSION_CONTROL_FILENAME = "Garvelin.MissionControl.exe";

        private readonly DeviceType _type;
        public override string ToString()
        {
            return (_type).ToString();
        }
        private readonly bool _isWince5;

        /// <summary>
        /// Sets the WinCE 5 flag for any type other than FastPlan with an OS major version of 5 or
        /// less. This includes the Unknown results built with version 0.
        /// </summary>
        private DeviceVersion(DeviceType type, int osVersion)
        {
            _type = type;
            // _type must already be assigned here because IsFastPlan reads it.
            _isWince5 = !IsFastPlan && osVersion <= 5;
        }

        /// <summary>
        /// In this constructor the flag depends on the type alone, and only Foresight counts as
        /// WinCE 5.
        /// </summary>
        public DeviceVersion(DeviceType type)
        {
            _type = type;
            _isWince5 = type == DeviceType.Foresight;
        }

        protected bool IsFastPlan
        {
            get { return _type == DeviceType.FastPlan; }
        }
        public bool IsAware
        {
            get { return _type == DeviceType.Aware; }
        }
        public bool IsAwarePlus
        {
            get { return _type == DeviceType.AwarePlus; }
        }
        public bool IsIpaq
        {
            get { return _type == DeviceType.Ipaq; }
        }
        public bool IsEmulator
        {
            get { return _type == DeviceType.Emulator; }
        }
        public bool IsClarity
        {
            get { return _type == DeviceType.Clarity; }
        }
        public bool IsClarityLowRes
        {
            get { return _type == DeviceType.ClarityLowRes; }
        }
        public bool IsForesight
        {
            get { return _type == DeviceType.Foresight; }
        }
        public bool IsForesight2
        {
            get { return _type == DeviceType.Foresight2; }
        }
        public bool IsForesight3
        {
            get { return _type == DeviceType.Foresight3; }
        }
        /// <summary>
        /// A bitwise test matches any value with one of these flags set, including combinations,
        /// whereas the equality checks above match only the exact value.
        /// </summary>
        public bool IsAwareRange
        {
            get { return (_type & (DeviceType.Aware | DeviceType.AwarePlus)) != 0; }
        }
        public bool IsFreedomRange
        {
            get { return (_type & (DeviceType.Clarity | DeviceType.ClarityLowRes | DeviceType.Foresight | DeviceType.Foresight2 | DeviceType.Foresight3)) != 0; }
        }

        public bool IsWinCe5
        {
            get { return _isWince5; }
        }

        public bool IsSamsungOmnia
        {
            get { return (_type & DeviceType.SamsungOmnia) != 0; }
        }

        /// <summary>
        /// user interface looks different for runway aware
        /// </summary>
        public bool IsRunwayAware
        {
            get { return (_type & DeviceType.RunwayAware) != 0; }
        }


        public DeviceType DeviceType
        {
            get { return _type; }
        }

        private static string ReadFileContent(string path)
        {
            using (FileStream fileStream = File.OpenRead(path))
            using (StreamReader reader = new StreamReader(fileStream))
            {
                return reader.ReadToEnd();
            }
        }

        [NotNull]
        public static DeviceVersion GetDevice(ComPort comPort, [NotNull]string originalFilename)
        {
            // Lower-casing both sides makes the match case-insensitive; only the local copy of the
            // name changes.
            originalFilename = originalFilename.ToLower();
            if (originalFilename == FREEDOM_FILENAME_OLD.ToLower() || originalFilename == FREEDOM_FILENAME_NEW.ToLower())
            {
                // Example: a Freedom executable on COM2 gives Foresight with version 5, so
                // IsWinCe5 is true. COM1 gives Clarity and COM7 gives Foresight2, and both report
                // false. Any other port gives Unknown, which reports true.
                switch (comPort)
                {
                    case ComPort.COM2:
                        return new DeviceVersion(DeviceType.Foresight, 5);
                    case ComPort.COM1:
                        return new DeviceVersion(DeviceType.Clarity, 6);
                    case ComPort.COM7:
                        return new DeviceVersion(DeviceType.Foresight2, 7);
                    default:
                        return new DeviceVersion(DeviceType.Unknown, 0);
                }

            }
            if (originalFilename == AWARE_FILENAME.ToLower())
            {
                return new DeviceVersion(DeviceType.Aware, 6);
            }
            return new DeviceVersion(DeviceType.Unknown, 0);
        }

        public static DeviceType DesktopSoftwareType { get; set; }

        [NotNull]
        public static DeviceVersion GetDevice([NotNull]string applicationDirectory, Rectangle screenSize, [NotNull]OperatingSystem os)
        {
            // Always reports WinCe5 and stores it in DesktopSoftwareType first. The WinCE 5 flag
            // then follows the OS major version, so major 5 gives true and 6 gives false.
            DesktopSoftwareType = DeviceType.WinCe5;
            return new DeviceVersion(DesktopSoftwareType, os.Version.Major);
        }

    }
}
