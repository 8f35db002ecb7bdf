/*
 * One cloud layer: its coverage, its height and whether it is cumulonimbus.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    public interface IWeatherCloud
    {
        bool Cumulonimbus { get; }
        WeatherCloudCoverage Coverage { get; }
        Distance Height { get; }
    }
}
