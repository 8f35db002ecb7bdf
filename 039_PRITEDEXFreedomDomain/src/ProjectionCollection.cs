using System;
using System.Collections.Generic;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// Projection collection
    /// </summary>
    public class ProjectionCollection : List<IMapProjection>, IListableItemList
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ProjectionCollection()
        {          
        }

        public IMapProjection this[MapSeries series]
        {
            get
            {
                // A null series returns null instead of throwing, so callers can index with a
                // series that has not been chosen yet.
                if (series == null)
                {
                    return null;
                }
                // Matches on the series' ProjectionId and returns the first such projection, or
                // null when none matches.
                return Find(projection => (projection.Id == series.ProjectionId));
            }
        }

        /// <summary>
        /// Find map group projection.
        /// </summary>
        /// <param name="mapGroup">mapGroup</param>
        /// <returns></returns>
        public IMapProjection FindMapGroupProjection(IMapGroup mapGroup)
        {
            IMapProjection result = null;
            foreach (IMapProjection projection in this)
            {
                // The loop does not stop at a match, so when several projections share the group
                // code the last one wins; null is returned when none match. A null mapGroup throws
                // on the Code access.
                if (projection.MapGroupCode == mapGroup.Code)
                {
                    result = projection;
                }
            }
            return result;
        }


        /// <summary>
        /// Set the Updated flag for a Projection.
        /// </summary>
        /// <param name="id">Projection id.</param>
        /// <param name="isUpdated">Flag to set.</param>
        public void SetUpdated(int id, bool isUpdated)
        {
            foreach (IMapProjection projection in this)
            {
                // Every projection with this id is updated, not just the first, so duplicate ids
                // stay in step.
                if (projection.Id == id)
                {
                    projection.IsUpdated = isUpdated;
                }
            }
        }

        /// <summary>
        /// Sets the projections with the given default series code to default.
        /// </summary>
        /// <param name="seriesCode">AIP Map series code.</param>
        public void SetDefault(string seriesCode)
        {
            foreach (IMapProjection projection in this)
            {
                // Only sets State to true; projections that do not match keep whatever State they
                // had, so this never clears an earlier default.
                if (projection.DefaultMapSeriesCode == seriesCode)
                {
                    projection.State = true;
                }
            }
        }

        /// <summary>
        /// Find the first match based on matching criteria.
        /// </summary>
        /// <param name="findDelegate">Matching rule delegate.</param>
        /// <returns>First match, or null.</returns>
        public IMapProjection Find(ProjectionFindDelegate findDelegate)
        {
            // Walks the list in order and stops at the first match, so list order decides which
            // projection is returned.
            foreach (IMapProjection projection in this)
            {
                if (findDelegate(projection))
                {
                    return projection;
                }
            }
            return null;
        }         

        IListableItem IListableItemList.this[int index] => this[index];

        int IListableItemList.Count => Count;

        void IListableItemList.Add(IListableItem item)
        {
            // Only projections may enter through the non-generic interface; anything else throws
            // so the list never holds a foreign item.
            if(item is IMapProjection)
            {
                base.Add((IMapProjection)item);
            }
            else
            {
                throw new ArgumentException("Add(IMapProjection item) must be a MapProjection to add to the MapProjection list", nameof(item));
            }
        }      
    }
}
