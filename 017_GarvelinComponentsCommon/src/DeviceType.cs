using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Types of devices that can be set as the titles.
    /// </summary>
    [Flags]
    public enum DeviceType : uint
    {
        /// <summary>
        /// No device is set.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// AVIATG1-XX: Aware.
        /// </summary>
        Aware = 0x1,

        /// <summary>
        /// AVIATG2-XX: Aware+.
        /// </summary>
        AwarePlus = 0x2,

        /// <summary>
        /// An older Windows Mobile device.
        /// </summary>
        Ipaq = 0x4,

        /// <summary>
        /// The desktop emulator.
        /// </summary>
        Emulator = 0x8,

        /// <summary>
        /// AVIATF1-XX: Clarity.
        /// </summary>
        Clarity = 0x10,

        /// <summary>
        /// AVIATF2-XX: Foresight.
        /// </summary>
        Foresight = 0x20,

        /// <summary>
        /// AVIATF2-10: Foresight 2 original.
        /// </summary>
        Foresight2 = 0x40,

        /// <summary>
        /// FastPlan.
        /// </summary>
        FastPlan = 0x80,

        /// <summary>
        /// Samsung Omnia, like Foresight, but with gains to support it's smaller resolution screen.
        /// </summary>
        SamsungOmnia = 0x100,

        /// <summary>
        /// Any iPhone, the device type is further detailed in the DeviceStrings class.
        /// </summary>
        iPhone = 0x200,

        /// <summary>
        /// Any iPad, the device type is further detailed in the DeviceStrings class.
        /// </summary>
        iPad = 0x400,

        /// <summary>
        /// AVIATF2-14-02: Runway Aware.
        /// </summary>
        RunwayAware = 0x800,

        /// <summary>
        /// Android, the device type is furthered detailed in the model number.
        /// </summary>
        Android = 0x1000,

        /// AVIATF2-14: Foresight 3.
        Foresight3 = 0x2000,

        /// <summary>
        /// AVIATF1-14: Clarity low-res digitial glider.
        /// </summary>
        ClarityLowRes = 0x4000,

        /// <summary>
        /// MissionControl device.
        /// </summary>
        MissionControl = 0x8000,

        /// <summary>
        /// A device that has not been recognised; the same value as None.
        /// </summary>
        Unknown = None,

        /// <summary>
        /// XB device.
        /// </summary>
        XB = 0x10000,

        /// <summary>
        /// XBA device.
        /// </summary>
        XBA = 0x20000,

        /// <summary>
        /// XF device.
        /// </summary>
        XF = 0x40000,

        /// <summary>
        /// The web client.
        /// </summary>
        Web = 0x80000,

        /// <summary>
        /// The desktop software.
        /// </summary>
        Desktop = 0x100000,

        /// <summary>
        /// Flightdeck device.
        /// </summary>
        Flightdeck = 0x200000,

        /// <summary>
        /// Odyssey device.
        /// </summary>
        Odyssey = 0x400000,

        /// <summary>
        /// A device with a text-only display.
        /// </summary>
        Text = 0x800000,

        /// <summary>
        /// A touch-screen device.
        /// </summary>
        Touch = 0x1000000,

        /// <summary>
        /// A device whose GPS is on COM2.
        /// </summary>
        Type1 = 0x2000000,

        /// <summary>
        /// A device whose GPS is on another port.
        /// </summary>
        Type2 = 0x4000000,

        /// <summary>
        /// A Windows CE 5 device.
        /// </summary>
        WinCe5 = 0x8000000,

        /// <summary>
        /// Any device.
        /// </summary>
        Any = 0xffffffff,

        /// <summary>
        /// Any device but Foresight, used for features which only disable on Foresight.
        /// </summary>
        [ExcludeOption]
        NotForesight = 0xffffffdf,

        /// <summary>
        /// Any device but Runway Aware, used for features which only disable on Runway Aware.
        /// </summary>
        [ExcludeOption]
        NotRunwayAware = 0xFFFFF7FF,

        /// <summary>
        /// Any iOS device.
        /// </summary>
        [ExcludeOption]
        iOSDevices = 0x600,

        /// <summary>
        /// Any Aware device.
        /// </summary>
        [ExcludeOption]
        AwareRange = 0x3,

        /// <summary>
        /// Any Freedom flyer.
        /// </summary>
        [ExcludeOption]
        FreedomRange = 0x6070,

        /// <summary>
        /// Any Windows Mobile device.
        /// </summary>
        [ExcludeOption]
        WindowsRange = 0x8080,

        /// <summary>
        /// All devices;
        /// </summary>
        [ExcludeOption]
        AllDevices = 0xffff7f7f,

        /// <summary>
        /// Everything but FastPlan.
        /// </summary>
        [ExcludeOption]
        AllButFastPlan = 0xffffff7f,

        /// <summary>
        /// Everything but MissionControl.
        /// </summary>
        [ExcludeOption]
        AllButMissionControl = 0xffff7fff
    }
}
