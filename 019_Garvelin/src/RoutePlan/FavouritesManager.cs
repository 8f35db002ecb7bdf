using System;
using System.Collections.Generic;
using System.IO;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.RoutePlan
{
    /// <summary>
    /// The user's favourite places, kept as a points-of-interest store (Favourites.xml in the user
    /// data folder), read when the manager is made.
    /// </summary>
    public class FavouritesManager
    {
        private readonly PointsOfInterestStore _store;

        public FavouritesManager()
        {
            _store = PointsOfInterestStore.FromFile(StorePath);
        }

        private static string StorePath
        {
            get { return Path.Combine(SystemSettings.Current.UserDataDirectory, "Favourites.xml"); }
        }

        /// <summary>
        /// The favourites the function accepts, in stored order (deleted ones left out).
        /// </summary>
        public IList<PointOfInterest> Search(Func<PointOfInterest, bool> searchFunction)
        {
            var results = new List<PointOfInterest>();
            foreach (var poi in _store.PointsOfInterest)
            {
                if (!poi.Deleted && searchFunction(poi))
                    results.Add(poi);
            }
            return results;
        }
    }
}
