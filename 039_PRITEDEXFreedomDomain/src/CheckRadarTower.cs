/*
 * Setting enumerations for obstacle warnings and for plain on, off or auto switches.
 */
namespace PRITEDEX.Freedom.Domain
{

    public enum ObstacleWarning
    {

        Off           = 0,
        /// <summary>
        /// These values are ordinals rather than the counts named: Five is 1 and Ten is 2.
        /// </summary>
        Five          = 1,
        Ten           = 2
    }

    public enum OnOff
    {

        On            = 1,
        Off           = 0
    }

    public enum OnOffAuto
    {

        On            = 1,
        Off           = 0,
        Auto          = 3
    }
}
