/*
 * Pressure units numbered 0 to 4; InchesOfMercury is 0 and so the default.
 */
namespace PRITEDEX.Freedom.Domain
{

    public enum PressureUnit
    {

        InchesOfMercury       = 0,
        MillimetersOfMercury  = 1,
        MilliBars             = 2,
        StandardAtmosphere    = 3,
        Bar                   = 4,
    }
}
