/*
 * Holds a map series' zoom levels as map groups, tracks a selected level, and finds the level
 * closest to another list's selection. SelectedIndex and SelectedItem share _selectedIndex, where
 * -1 means nothing has been chosen yet and both then fall back to the middle entry. FindMatchTo
 * compares PixelHeightInMetres across two lists.
 */
using System;
using System.Collections.Generic;

namespace PRITEDEX.Freedom.Domain
{
    public class MapGroupList : List<IMapGroup>, IMapGroupList
    {
        #region Fields

        private readonly int _mapSeriesId;
        /// <summary>
        /// -1 means no selection has been made yet.
        /// </summary>
        private int _selectedIndex = -1;

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="MapGroupList"/> class.
        /// </summary>
        public MapGroupList(int mapSeriesId)
        {
            _mapSeriesId = mapSeriesId;
        }

        public int SelectedIndex
        {
            get
            {
                if (_selectedIndex == -1)
                    return Count/2;

                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;

                // Clamps into 0..Count-1. Example: with 5 groups, 9 becomes 4 and -2 becomes 0.
                if (_selectedIndex >= Count)
                    _selectedIndex = Count - 1;
                else if (_selectedIndex < 0)
                    _selectedIndex = 0;
            }
        }

        public IMapGroup SelectedItem
        {
            get
            {
                if (_selectedIndex >= 0)
                    return this[_selectedIndex];

                if (Count > 0)
                    return this[Count / 2];

                // With no groups, a placeholder group tied to this list's series id is returned
                // instead of null.
                return new MapGroup(0, -4, 4, 4, "Fake Zoom", "", _mapSeriesId);
            }
        }

        public IMapGroup FindMatchTo(IMapGroupList fromZooms)
        {
            bool fromZoomIsGreater = false;
            IMapGroup fromZoom = fromZooms.SelectedItem;
            // The first entries set the search direction. If this list starts at a larger pixel
            // height, the match must be at or above the selected height; otherwise it must be at
            // or below. Both lists must be non-empty.
            if (this[0].PixelHeightInMetres > fromZooms[0].PixelHeightInMetres)
                fromZoomIsGreater = true;

            IMapGroup mapGroup = this[0];
            Double diffFromZoom = double.MaxValue;

            foreach (IMapGroup zoom in this)
            {
                Double localDiffFromZoom = zoom.PixelHeightInMetres - fromZoom.PixelHeightInMetres;
                if (!fromZoomIsGreater) 
                    localDiffFromZoom = localDiffFromZoom * -1;

                // Keeps the smallest non-negative gap. Example: heights 10, 20 and 40, searching
                // upward from a selected 15, give gaps -5, 5 and 25, so 20 wins. If no gap
                // qualifies, this[0] is returned.
                if (localDiffFromZoom >= 0 && localDiffFromZoom < diffFromZoom)
                {
                    mapGroup = zoom;
                    diffFromZoom = localDiffFromZoom;
                }
            }

            return mapGroup;
        }

        public IMapGroup FindMatchTo(int zoomLevel)
        {
            // Returns null when no group has that zoom level.
            return Find(item => item.ZoomLevel == zoomLevel);
        }
    }
}
