/*
 * A weather station with a location, id, name, country code and an integer order for display.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    public interface IWeatherStation
    {
        Location Location { get; }
        string StationId { get; }
        string StationName { get; }
        int DisplayOrder { get; }
        CountryCode CountryCode { get; }
    }
}
