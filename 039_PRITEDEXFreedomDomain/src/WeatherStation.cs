/*
 * Describes a weather station that is itself a location, built from latitude, longitude and
 * altitude. It adds an id, a name, a display order and a country code, all fixed at construction.
 */
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    public class WeatherStation : Location, IWeatherStation
    {
        private readonly CountryCode _countryCode;
        private readonly string _id;
        private readonly string _name;
        /// <summary>
        /// Holds the displayOrder constructor argument and is exposed as DisplayOrder.
        /// </summary>
        private readonly int _zindex;

        public WeatherStation(string id, string name, int displayOrder, CountryCode countrycode, double lat, double lon, float alt) : base(lat, lon, alt)
        {
            _id = id;
            _name = name;
            _zindex = displayOrder;
            _countryCode = countrycode;
        }

        /// <summary>
        /// Returns the station itself, since it inherits from Location, rather than a separate
        /// object.
        /// </summary>
        public Location Location
        {
            get { return this; }
        }

        public string StationId
        {
            get { return _id; }
        }

        public string StationName
        {
            get { return _name; }
        }

        public int DisplayOrder
        {
            get { return _zindex; }
        }

        public CountryCode CountryCode
        {
            get { return _countryCode; }
        }
    }
}
