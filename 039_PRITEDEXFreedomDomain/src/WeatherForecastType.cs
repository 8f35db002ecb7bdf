/*
 * Forecast kinds numbered implicitly from 0 to 5, Observation first.
 */
namespace PRITEDEX.Freedom.Domain
{
    public enum WeatherForecastType
    {
        Observation,
        Standard,
        From,
        Probabilty,
        Becoming,
        Temporary
    }
}
