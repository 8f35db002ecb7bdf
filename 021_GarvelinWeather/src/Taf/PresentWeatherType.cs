namespace Garvelin.Weather.Taf {
    /// <summary>
    /// Descriptors and phenomena of a weather group, one per two-letter code.
    /// </summary>
    public enum PresentWeatherType {
        Patches,
        Blowing,
        Mist,
        Drifting,
        Duststorm,
        Dust,
        Drizzle,
        FunnelCloud,
        Fog,
        Smoke,
        Freezing,
        Hail,
        SmallHailOrSnowPellets,
        Haze,
        IceCrystals,
        ShallowPellets,
        IcePellets,
        DustDevils,
        Banks,
        Rain,
        Sand,
        Showers,
        SnowGrains,
        Snow,
        Squalls,
        Sandstorm,
        Thunderstorm,
        VolcanicAsh,
        InVicinity
    }
}
