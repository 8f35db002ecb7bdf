/*
 * Temperature units; Celsius is 0 and so the default.
 */
namespace PRITEDEX.Freedom.Domain
{

    public enum TemperatureUnit
    {

        Celsius       = 0,
        Fahrenheit    = 1
    }
}
