/*
 * Kinds of weather icon, and military colours numbered from Blue at 1.
 */
namespace PRITEDEX.Freedom.Domain
{
    public enum WeatherIconType
    {
        Sunny,
        Showers,
        LightRain,
        HeavyRain,
        Freezing,
        Snow,
        Fog,
        Thunderstorm,
        Danger,
        Overcast,
        SunnySpells,
        MediumRain,
        HeavySnow
    }

    public enum WeatherMilitaryColour
    {
        /// <summary>
        /// Later members count on implicitly, so White is 2 and Red is 7.
        /// </summary>
        Blue = 1,
        White,
        Green,
        Yellow,
        BurlyWood,
        Orange,
        Red
    }
}
