/*
 * A flag set describing weather, so one value can hold several conditions at once, with None as 0.
 */
using System;

namespace PRITEDEX.Freedom.Domain
{
    [Flags]
    public enum WeatherType : uint
    {
        None = 0,
        Vicinity = 1,
        /// <summary>
        /// Members combine with bitwise or, so Light | Rain is 2 + 2048 = 2050.
        /// </summary>
        Light = 2,
        Heavy = 4,
        Partial = 8,
        Patches = 16,
        Drifting = 32,
        Blowing = 64,
        Showers = 128,
        Thunderstorm = 256,
        Freezing = 512,
        Drizzle = 1024,
        Rain = 2048,
        Snow = 4096,
        SnowGrains = 8192,
        IceCrystals = 16384,
        IcePellets = 32768,
        Hail = 65536,
        SmallHail = 131072,
        Unknown = 262144,
        Mist = 524288,
        Fog = 1048576,
        Smoke = 2097152,
        VolcanicAsh = 4194304,
        WidespreadHaze = 8388608,
        Sand = 16777216,
        Haze = 33554432,
        Spray = 67108864,
        DustWhirls = 134217728,
        Squalls = 268435456,
        SandStorm = 536870912,
        DustStorm = 1073741824,
        /// <summary>
        /// Tornado is 2147483648, one above int.MaxValue, which is why the enum is backed by uint.
        /// </summary>
        Tornado = 2147483648
    }
}
