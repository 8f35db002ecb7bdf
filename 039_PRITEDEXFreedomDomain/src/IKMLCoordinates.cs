/*
 * A latitude, longitude and altitude triple, all settable doubles.
 */
namespace PRITEDEX.Freedom.Domain
{
    public interface IKMLCoordinates
    {
        double Latitude { get; set; }
        double Longitude { get; set; }
        double Altitude { get; set; }
    }
}
