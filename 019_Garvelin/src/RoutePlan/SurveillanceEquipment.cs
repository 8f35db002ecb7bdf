namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Enumeration of the possible ICAO surveillance equipment onboard a flight.
    /// </summary>
    /// <remarks>Used only by ICAO flight plans.</remarks>
    public enum SurveillanceEquipment
    {
        /// <summary>
        /// Members have implicit values from None = 0 to ModeSS = 9. Order matters wherever these
        /// values are stored as numbers.
        /// </summary>
        None,
        ModeA,
        ModeC,
        ModeSE,
        ModeSH,
        ModeSI,
        ModeSL,
        ModeSX,
        ModeSP,
        ModeSS
    } 
}
