/*
 * Prediction modes numbered 0 to 3, with Minutes as the default.
 */
namespace PRITEDEX.Freedom.Domain
{

    public enum PredictionModeType
    {

        Minutes       = 0,
        NauticalMiles = 1,
        Tracking      = 2,
        URDD          = 3
    }
}
