/*
 * Gives each point-of-interest kind an explicit integer in separate bands (0–10, 10001–10015,
 * 1100–1116, 3000–3008, plus single values), so a member's number does not depend on where it sits
 * in the list.
 */
namespace Garvelin.RoutePlan
{
    public enum PointOfInterestType
    {
        /// <summary>
        /// Airfield shares the value 0 with PointInformationItemType.Airfield, but the two are
        /// distinct enums and need a cast to compare.
        /// </summary>
        Airfield       = 0,
        TurnPoint      = 1,
        Obstacle       = 2,
        Campsite       = 3,
        Food           = 4,
        GolfCourse     = 5,
        Building       = 6,
        GreenMarker    = 7,
        RedMarker      = 8,
        Home           = 9,
        Helipad        = 10,

        Dop            = 10001,
        Els            = 10002,
        Erv            = 10003,
        Fmb            = 10004,
        Fob            = 10005,
        Fop            = 10006,
        Hls            = 10007,
        Lup            = 10008,
        Rv             = 10009,
        Tgt            = 10010,
        Triangle1      = 10011,
        Triangle2      = 10012,
        Triangle3      = 10013,
        Medic          = 10014,
        HomeAddress    = 10015,
        AssociateIcon  = 1016,

        Base           = 1100,
        Biohazard1     = 1101,
        Biohazard2     = 1102,
        BlastArea      = 1103,
        Camp           = 1104,
        CommandPost    = 1105,
        ExplosiveDevice= 1106,
        ForwardFront   = 1107,
        Hazard         = 1108,
        Helipad2       = 1109,
        Medical        = 1110,
        RadiationSource= 1111,
        StagingArea    = 1112,
        SuspectLocation= 1113,
        PoliceUnit     = 1114,
        FireServiceUnit= 1115,
        Ambulance      = 1116,

        /// <summary>
        /// Declaration order is not numeric order: Text (20000) comes before MilitaryUnit (3000),
        /// so sorting by value reorders these members.
        /// </summary>
        Text           = 20000,

        MilitaryUnit    = 3000,
        IED             = 3001,
        HelicopterUnit  = 3002,
        SpecialForces   = 3003,
        FixedWing       = 3004,
        VehicleUnit     = 3005,
        SuicideBomber   = 3006,
        Terrorist       = 3007,
        TruckUnit       = 3008,

        /// <summary>
        /// Equals int.MaxValue, the largest value the default int backing type allows, so no other
        /// member can exceed it.
        /// </summary>
        Numbered       = 2147483647 // used when parsing customs icons
    }
}
