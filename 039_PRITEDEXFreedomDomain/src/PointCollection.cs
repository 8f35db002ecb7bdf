using System.Collections.Generic;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// PointCollection
    /// </summary>
    public class PointCollection : List<PrecisionPoint>, IPointCollection
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public PointCollection(int capacity)
            : base(capacity)
        {
        }


        /// <summary>
        /// Adds the valid elements of the collection to the end of the PointCollection
        /// </summary>
        /// <param name="collection">PointCollection whose elements should be added to the end of the current PointCollection </param>
        public void AddRange(IPointCollection collection)
        {
            // Every point is appended in the source order with no filtering, whatever the summary
            // says about valid elements.
            foreach (PrecisionPoint point in collection)
            {
                Add(point);
            }
        }
    }
}
