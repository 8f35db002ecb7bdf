using System.Collections.Generic;

namespace Garvelin.RoutePlan
{
    /// <summary>
    /// What lies near a location: the airfields, navaids and points of interest within the search
    /// distance, nearest first.
    /// </summary>
    public class PointInformation
    {
        public PointInformation(IList<PointInformationItem> items)
        {
            Items = items;
        }

        public IList<PointInformationItem> Items { get; private set; }

        /// <summary>
        /// The name of the nearest item, or null when nothing lies within the search distance.
        /// </summary>
        public string ClosestItemName
        {
            get { return Items.Count > 0 ? Items[0].Name : null; }
        }
    }
}
