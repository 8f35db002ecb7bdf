/*
 * Flight rule categories numbered implicitly from 0 to 2, visual first.
 */
namespace PRITEDEX.Freedom.Domain
{
    public enum WeatherFlightRules
    {
        VisualFlightRules,
        MarginalVisualFlightRules,
        InstrumentFlightRules
    }
}
