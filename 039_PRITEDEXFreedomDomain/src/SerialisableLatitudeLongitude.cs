/*
 * Copies a location's latitude and longitude into a class that XML serialisation writes as a
 * Location element with two attributes, and converts whole lists in either direction.
 */
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PRITEDEX.Freedom.Domain
{
    [XmlRoot("Location")]
    public class SerialisableLatitudeLongitude
    {
        public static IList<SerialisableLatitudeLongitude> ListFromLocationList(IList<Location> locations)
        {
            return locations.Convert(l => new SerialisableLatitudeLongitude(l));
        }

        public static IList<Location> LocationListFromList(IList<SerialisableLatitudeLongitude> slls)
        {
            return slls.Convert(sll => sll.ToLocation());
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances when reading.
        /// </summary>
        public SerialisableLatitudeLongitude() { }

        public SerialisableLatitudeLongitude(Location location)
        {
            Latitude = location.Latitude;
            Longitude = location.Longitude;
        }

        [XmlAttribute("latitude")]
        public double Latitude { get; set; }

        [XmlAttribute("longitude")]
        public double Longitude { get; set; }

        public Location ToLocation()
        {
            // Only the two coordinates are stored, so the third Location argument, which
            // WeatherStation fills with altitude, is always 0 after a round trip.
            return new Location(Latitude, Longitude, 0);
        }
    }
}
