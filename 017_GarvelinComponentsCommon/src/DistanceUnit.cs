using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// The various units of measure for distance.
    /// </summary>
    [Flags]
    [IgnoreFlags("Otherwise device unit settings treat this as a multiselect")]
    public enum DistanceUnit
    {
        /// <summary>
        /// Centimetres.
        /// </summary>
        Centimetres = 0x0001,

        /// <summary>
        /// Inches.
        /// </summary>
        Inches = 0x0002,

        /// <summary>
        /// Small units.
        /// </summary>
        [ExcludeOption]
        SmallUnits = 0x0003,

        /// <summary>
        /// Feet.
        /// </summary>
        Feet = 0x0004,

        /// <summary>
        /// Metres.
        /// </summary>
        Metres = 0x0008,

        /// <summary>
        /// Medium units.
        /// </summary>
        [ExcludeOption]
        MediumUnits = 0x000C,

        /// <summary>
        /// Altitude units.
        /// </summary>
        [ExcludeOption]
        Altitude = 0x008c,

        /// <summary>
        /// Kilometres.
        /// </summary>
        Kilometres = 0x0010,

        /// <summary>
        /// Statute miles.
        /// </summary>
        StatuteMiles = 0x0020,

        /// <summary>
        /// Nautical miles.
        /// </summary>
        NauticalMiles = 0x0040,

        /// <summary>
        /// Flight level.
        /// </summary>
        [ExcludeOption]
        FlightLevel = 0x0080,

        /// <summary>
        /// Large units.
        /// </summary>
        [ExcludeOption]
        LargeUnits = Kilometres | StatuteMiles | NauticalMiles
    }
}
