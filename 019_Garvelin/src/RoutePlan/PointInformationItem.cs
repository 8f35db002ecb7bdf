using Garvelin.Components.Common;

namespace Garvelin.RoutePlan
{
    /// <summary>
    /// One airfield, navaid or point of interest found near a location.
    /// </summary>
    public class PointInformationItem
    {
        public PointInformationItem(PointInformationItemType itemType, object item, string name, Location location, Distance distance)
        {
            ItemType = itemType;
            Item = item;
            Name = name;
            Location = location;
            Distance = distance;
        }

        /// <summary>
        /// What Item is: an AirfieldWrapper, a NavaidWrapper or a PointOfInterest.
        /// </summary>
        public PointInformationItemType ItemType { get; private set; }

        public object Item { get; private set; }

        public string Name { get; private set; }

        public Location Location { get; private set; }

        /// <summary>
        /// From the location that was looked up.
        /// </summary>
        public Distance Distance { get; private set; }
    }
}
