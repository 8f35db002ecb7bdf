/*
 * Holds AirspaceInfo items in a List and adds lookups: a binary search by ID that only works after
 * SortById, filters by ID, map tile or altitude band, and a sort that puts the largest bounding
 * box first. SortById records how far the list is sorted, and IndexOf searches only up to that
 * point, so items added afterwards are not found until the next sort. IndexOf also remembers its
 * last hit and uses it to narrow the next search.
 */
using System.Collections.Generic;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    public class AirspaceInfoCollection : List<AirspaceInfo>
    {
        public AirspaceInfoCollection() { }
        public AirspaceInfoCollection(int start) : base(start) { }

        public void SortById()
        {
            Sort((x, y) => x.ID - y.ID);
            _maxSortedIndex = Count - 1;
        }

        /// <summary>
        /// -1 means SortById has not run, and IndexOf then returns -1 for every id.
        /// </summary>
        private int _maxSortedIndex = -1;
        /// <summary>
        /// Index of the last successful IndexOf hit. An id equal to that item's ID returns at once;
        /// a larger or smaller id searches only on that side of it.
        /// </summary>
        private int _lastReturnedIndex = -1;

        public int IndexOf(int id)
        {
            if (_maxSortedIndex == -1 || Count == 0) return -1;
            int indexLo = 0;
            int indexHi = _maxSortedIndex < Count ? _maxSortedIndex : Count - 1;
            int indexSearch = -1;

            if (_lastReturnedIndex >= 0 & _lastReturnedIndex < Count)
            {
                if (this[_lastReturnedIndex].ID > id) indexHi = _lastReturnedIndex;
                else if (this[_lastReturnedIndex].ID < id) indexLo = _lastReturnedIndex;
                else return _lastReturnedIndex;
            }

            // indexSearch is always -1 at this point, so the first probe is the midpoint. Example:
            // with sorted IDs 2, 5, 9, 14 and no cached hit, searching 9 probes index 1 (ID 5),
            // moves the low bound to 2, then probes index 2 and returns it.
            if (indexSearch < 0 | indexSearch > _maxSortedIndex) indexSearch = (indexHi + indexLo) / 2;

            int index;
            while (true)
            {
                index = this[indexSearch].ID;
                if (index == id)
                {
                    _lastReturnedIndex = indexSearch;
                    return indexSearch;
                }
                // Reached when the bounds meet without a match. Searching 20 in the list above
                // ends at index 3 and returns -1.
                if (indexLo >= indexHi) return -1;
                if (index < id) indexLo = indexSearch + 1;
                if (index > id) indexHi = indexSearch - 1;
                indexSearch = (indexHi + indexLo) / 2;
            }
        }

        public AirspaceInfo Find(AirspaceInfo compareAirspace)
        {
            return Find(airspace => compareAirspace.ID == airspace.ID);
        }

        public List<AirspaceInfo> FindAll(MapTile map)
        {
            // Every item must have MapTiles assigned.
            return FindAll(airspace => airspace.MapTiles.Find(map) != null);
        }

        public List<AirspaceInfo> FindAll(double topAlt, double bottomAlt)
        {
            // Bounds are inclusive, and an item matches when the band overlaps the airspace's
            // bottom-to-top range. For a band of 1000-2000, an airspace at 1500-3000 matches, one
            // at 0-500 does not, and one at 0-1000 matches by touching.
            return FindAll(airspace => bottomAlt >= airspace.Region.BottomSouthEast.AltitudeMetres && bottomAlt <= airspace.Region.TopNorthWest.AltitudeMetres
            ||
                                        topAlt >= airspace.Region.BottomSouthEast.AltitudeMetres && topAlt <= airspace.Region.TopNorthWest.AltitudeMetres
                        ||
                                        airspace.Region.BottomSouthEast.AltitudeMetres >= bottomAlt && airspace.Region.BottomSouthEast.AltitudeMetres <= topAlt
            ||
                                        airspace.Region.TopNorthWest.AltitudeMetres >= bottomAlt && airspace.Region.TopNorthWest.AltitudeMetres <= topAlt
                          );
        }

        public void SortBySize()
        {
            Sort((x, y) =>
            {
                double xWidth = x.Region.BottomSouthEast.Longitude - x.Region.TopNorthWest.Longitude;
                double xHeight = x.Region.TopNorthWest.Latitude - x.Region.BottomSouthEast.Latitude;
                double yWidth = y.Region.BottomSouthEast.Longitude - y.Region.TopNorthWest.Longitude;
                double yHeight = y.Region.TopNorthWest.Latitude - y.Region.BottomSouthEast.Latitude;

                int result;
                // An airspace ranks larger only if both its width and its height exceed the
                // other's. One that is wider but shorter compares equal, which leaves that pair's
                // order to the unstable sort. Reverse then puts the largest first.
                if (xWidth > yWidth && xHeight > yHeight)
                {
                    result = 1;
                }
                else if (yWidth > xWidth && yHeight > xHeight)
                {
                    result = -1;
                }
                else
                {
                    result = 0;
                }
                return result;
            });

            Reverse();
        }

    }
}
