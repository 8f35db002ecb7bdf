/*
 * Declares shared enums for user roles, wind source, data bar visibility, drag anchors, device
 * classes, prediction line kinds and a product bitmask.
 */
using System;
using Garvelin.Components.Common;

namespace Garvelin.Core
{
    [Flags]
    public enum UserType
    {
        NormalUser = 1,
        SuperUser = 2
    }

    public enum WindScope
    {
        Forecasted,
        Manual,
        None
    }

    public enum DatabarShowMode
    {
        AlwaysShow,
        AlwaysHide,
        HideWhenFullScreen,
        HideWhenStationary,
        HideWhenStationaryAndNoRoute
    }

    public enum PitchMapDragPoint
    {
        DisplayDatum,
        Centre        
    }

    [Flags]
    public enum DeviceClassification
    {
        Phone = 1,
        Pad = 2,
        LargePhone = 4,
        /// <summary>
        /// All is the sum of the three single bits, 1 + 2 + 4 = 7, which equals their bitwise OR.
        /// </summary>
        All = Phone + Pad + LargePhone,
    }

    public enum VehiclePredictionLineType
    {
        FiveMinuteAhead,
        FivenMilesAhead
    }

    [Flags]
    public enum Product : uint
    {
        Aware = 1 << 0,

        Civil = 1 << 1,

        Military = 1 << 2,

        FastPlan = 1 << 3,

        MissionControl = 1 << 4,

        Atlas = 1 << 5,

        AtlasPilot = 1 << 6,

        AtlasPilotLite = 1 << 7,

        Garvelin = 1 << 8,

        GarvelinPrime = 1 << 9,

        GarvelinEdge = 1 << 10,

        C2 = 1 << 11,

        Lanyard = 1 << 12,

        iOSGarvelinPro = 1 << 13,

        MacOSGarvelinPro = 1 << 14,

        MacOSPlanner = 1 << 15,

        Vector = 1 << 16,

        RHD = 1 << 17,

        Pixhawk = 1 << 18,

        Opsboard = 1 << 19,

        OpsboardPro = 1 << 20,

        All = 0xFFFFFFFF,

        /// <summary>
        /// Clears bit 0 from the all-ones mask: 0xFFFFFFFF &amp; ~1 = 0xFFFFFFFE, so unnamed high
        /// bits stay set too.
        /// </summary>
        AllButAware = All & ~Aware
    }
}
