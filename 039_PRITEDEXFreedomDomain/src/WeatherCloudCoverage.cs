/*
 * Coverage levels numbered implicitly from 0 to 5, starting with Clear.
 */
namespace PRITEDEX.Freedom.Domain
{
    public enum WeatherCloudCoverage
    {
        Clear,
        Few,
        Scattered,
        Broken,
        Overcast,
        NoSignificantCloud
    }
}
