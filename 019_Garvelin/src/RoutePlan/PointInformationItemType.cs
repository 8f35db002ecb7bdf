namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Enumeration of the possible PointInformationItemTypes
    /// </summary>
    public enum PointInformationItemType
    {
        /// <summary>
        /// The values are given explicitly so stored numbers keep their meaning. A new member needs
        /// an unused value.
        /// </summary>
        Airfield          = 0,
        PointOfInterest   = 1,
        Navaid            = 2
    }
}
