/*
 * Lists the kinds of aviation radio frequency, numbered consecutively from 0 to 42 with no gaps,
 * so each value maps to exactly one kind.
 */
namespace Garvelin.Components.Common
{
    public enum FrequencyType
    {
        /// <summary>
        /// Zero is the default for any FrequencyType field or array element, so an unset frequency
        /// reads as Main.
        /// </summary>
        Main = 0,

        Atis = 1,

        Taxi = 2,

        Ground = 3,

        Tower = 4,

        Approach = 5,

        AreaControlCentre = 6,

        AirliftCommandPost = 7,

        AirToAir = 8,

        Arrival = 9,

        AutomaticSurfaceObservingSystem = 10,

        AirportWeatherInformationBroadCast = 11,

        AutomaticWeatherObservingService = 12,

        AerodromeWeatherInformationServices = 13,

        ClearanceDelivery = 14,

        ClearancePreTaxi = 15,

        ControlArea = 16,

        Control = 17,

        DepartureControl = 18,

        ApproachControlRadar = 19,

        EnrouteFlightAdvisoryService = 20,

        Emergency = 21,

        FlightServiceStation = 22,

        GroundCommOutlet = 23,

        GateControl = 24,

        HelicopterFrequency = 25,

        Information = 26,

        MilitaryFrequency = 27,

        Multicom = 28,

        Operations = 29,

        PilotActivatedLight = 30,

        Radio = 31,

        Radar = 32,

        RemoteFlightServiceStation = 33,

        AirportRadar = 34,

        TCA = 35,

        TMA = 36,

        Terminal = 37,

        TerminalRadarService = 38,

        TranscriberWeatherBroadcast = 39,

        UpperAreaControl = 40,

        Unicom = 41,

        /// <summary>
        /// Highest value, 42; the enum is not marked with Flags, so kinds are single choices rather
        /// than combinations.
        /// </summary>
        Volmet = 42
    }
}
