using System;
using System.Collections.Generic;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.IO;
using Garvelin.IO.Archive;

namespace PRITEDEX.Freedom.DataAccess.Charts
{
    /// <summary>
    /// A class to genereat and keep track of keys within an archive.
    /// ZoomExtent: An array of items indicating the tile ranges covered by each zoom level.
    ///                  The array starts at zoom level 0 (which only contains one tile)
    ///                  and ends at the max zoom level. Some or all of the values
    ///                  in the item may be 0, indicating there are no tiles for that zoom
    ///                  level.
    /// </summary>
    public class ChartArchiveKeyProvider : IArchiveKeyProvider<OsmIndex>
    {
        #region Members

        ///<summary>The full list of zoom extents for each zoom level.</summary>
        private ZoomExtent[] _zoomExtents = new ZoomExtent[0];

        ///<summary>The number of bits contained in a sample of missing byte values.</summary>
        private int BYTES_PER_MISSING_SECTOR = 8;

        ///<summary>An array of bytes indicating missing tiles for each missing index.</summary>
        private byte[] _missingTiles = new byte[0];

        #endregion //Members

        #region IArchiveKeyProvider<OsmIndex> Members

        /// <summary>Add the index to appropriate list.</summary>
        /// <param name="key">The key to add the value for.</param>
        /// <param name="value">The value to add.</param>
        public void AddIndexForKey(OsmIndex key, int value)
        {
            // Indices are derived from the zoom extents, so this only checks that the caller's
            // running position matches; nothing is stored.
            int generatedIndex = this.GetIndexForKey(key);
            if (generatedIndex != value)
            {
                throw new InvalidOperationException(
                    "Value expected <" + generatedIndex.ToString()
                    + "> but recieved <" + value.ToString() + ">");
            }
        }

        /// <summary>Setups the zoom extents.</summary>
        /// <param name="zoomExtents">The tiles.</param>
        public void SetupZoomExtents(List<ZoomExtent> zoomExtents)
        {
            // first sort them by zoom level
            zoomExtents.Sort(delegate(ZoomExtent one, ZoomExtent two)
            { return one.ZoomLevel.CompareTo(two.ZoomLevel); });

            // go through each position in the index
            // if we don't have an item, add an "invalid" zoom extent
            //  if we have an item with too high an index, it may mean
            //  we have multiple items with the same index.
            for (int i = 0; i < zoomExtents.Count; i++)
            {
                // A gap in the zoom levels is filled with an invalid extent so that array position
                // always equals zoom level; for levels 0, 2 a placeholder goes in at 1.
                if (zoomExtents[i].ZoomLevel > i)
                {
                    zoomExtents.Insert(i, ZoomExtent.CreateInvalidZoom());
                }
                else if (zoomExtents[i].ZoomLevel < i)
                {
                    // A level lower than its position can only be a duplicate once the list is
                    // sorted.
                    throw new
                      InvalidOperationException(string.Format("Multiple zooms for level <{0}> added.", zoomExtents[i].ZoomLevel));
                }
            }

            // now add them to the array we use to hold them.
            _zoomExtents = zoomExtents.ToArray();

            // Calculate the number of sectors for tracking missing data
            int keycount = KeyCount;
            // One bit per key, rounded up to whole bytes: 20 keys need 3 bytes.
            _missingTiles = keycount % BYTES_PER_MISSING_SECTOR > 0
                                ? new byte[(keycount / BYTES_PER_MISSING_SECTOR) + 1]
                                : new byte[(keycount / BYTES_PER_MISSING_SECTOR)];
        }

        /// <summary>Gets a byte array holding the zoom extents followed by the missing tile flags.</summary>
        public byte[] GetKeyBytes()
        {
            // Layout: one count byte, then the extents, then the missing-tile bitmap. The count
            // byte holds at most 255 levels.
            byte[] retVal = new byte[1 +
                                  (_zoomExtents.Length * ZoomExtent.Size) +
                                  _missingTiles.Length];

            retVal[0] = (byte)_zoomExtents.Length;
            ValueTypeHelper.StructArrayToBuffer(this._zoomExtents, 0, retVal, 1);
            Array.Copy(_missingTiles, 0, retVal, 1 + (_zoomExtents.Length * ZoomExtent.Size), _missingTiles.Length);

            return retVal;
        }

        /// <summary>Loads from a byte array containing all the keys available in the archive.
        /// The keys are in the order they were created.</summary>
        /// <param name="keyBytes">The byte array containing the keys.</param>
        public void LoadKeys(byte[] keyBytes)
        {
            // The first byte gives the number of extents; all bytes after the extents are the
            // bitmap, so its length comes from the total length.
            byte[] zoomExtentBytes = new byte[keyBytes[0] * ZoomExtent.Size];
            Array.Copy(keyBytes, 1, zoomExtentBytes, 0, zoomExtentBytes.Length);
            _zoomExtents = ValueTypeHelper.BufferToStructArray<ZoomExtent>(zoomExtentBytes, 0);

            _missingTiles = new byte[keyBytes.Length - zoomExtentBytes.Length - 1];
            Array.Copy(keyBytes, 1 + zoomExtentBytes.Length, _missingTiles, 0, _missingTiles.Length);
        }

        /// <summary>Gets an IEnumerable of the keys for each tile in various sources (generally going from low zoom to high); 
        /// The order should be the same as the order in which the values data was added.</summary>
        /// <value>The ordered keys.</value>
        public OsmIndex[] UnorderedKeys
        {
            get
            {
                // Keys come out zoom by zoom, y outer and x inner: the row-major order of the
                // indices.
                OsmIndex[] indices = new OsmIndex[KeyCount];
                int currKey = 0;
                for (int zoomIndex = 0; zoomIndex < _zoomExtents.Length; zoomIndex++)
                {
                    ZoomExtent ze = _zoomExtents[zoomIndex];
                    if (ze.IsValid)
                    {
                        for (int y = ze.FirstY; y <= ze.LastY; y++)
                        {
                            for (int x = ze.FirstX; x <= ze.LastX; x++)
                            {
                                indices[currKey++] = new OsmIndex(ze.ZoomLevel, x, y);
                            }
                        }
                    }
                }
                return indices;
            }
        }

        /// <summary>Gets the index for the specified key.</summary>
        /// <param name="key">The key.</param>
        public int GetIndexForKey(OsmIndex key)
        {
            if (!InternalContainsKey(key))
            {
                throw new InvalidOperationException("Key provided is outside the archive bounds.");
            }
            return GetIndexForKeyInternal(key);
        }

        /// <summary>
        /// Index = tiles of all lower zooms, then row-major inside the extent: offsetY * XTiles +
        /// offsetX. With 5 lower tiles, an extent 4 tiles wide and a key at offset (2, 1), the
        /// index is 5 + 4 + 2 = 11.
        /// </summary>
        private int GetIndexForKeyInternal(OsmIndex key)
        {
            int retVal = 0;
            for (int i = 0; i < key.ZoomLevel; i++)
            {
                retVal += _zoomExtents[i].TileCount;
            }

            ZoomExtent ze = _zoomExtents[key.ZoomLevel];
            int offsetY = key.Y - ze.FirstY;
            int offsetX = key.X - ze.FirstX;

            retVal += (offsetY * ze.XTiles) + offsetX;

            return retVal;
        }

        /// <summary>Gets the number of keys the provider currently has.</summary>
        public int KeyCount
        {
            get
            {
                int retVal = 0;
                for (int i = 0; i < _zoomExtents.Length; i++)
                {
                    retVal += _zoomExtents[i].TileCount;
                }
                return retVal;
            }
        }

        /// <summary>Gets the zoom extents for the tiles in the archive.</summary>
        public ZoomExtent[] ZoomExtents
        {
            get
            {
                return _zoomExtents;
            }
        }

        /// <summary>Determines whether the specified key is contained.</summary>
        /// <param name="key">The key.</param>
        /// <returns>
        ///     <c>true</c> if the specified key is contained; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsKey(OsmIndex key)
        {
            if (!InternalContainsKey(key))
            {
                return false;
            }

            // Check to see that the tile exists and is not missing
            // If the key does not exist, it should have been marked as missing when the binary tile
            // file was processed.

            // Find the byte that corresponds to the tile index,
            int index = GetIndexForKeyInternal(key);
            // Each byte holds eight tiles; the bit at index % 8 is set when the tile is missing.
            int byteIdx = index / BYTES_PER_MISSING_SECTOR;
            int bitIdx = index % BYTES_PER_MISSING_SECTOR;

            // See if the bit is set
            return (_missingTiles[byteIdx] & (1 << bitIdx)) == 0;
        }

        /// <summary>Internals the contains key.</summary>
        /// <param name="key">The key.</param>
        private bool InternalContainsKey(OsmIndex key)
        {
            if (key.ZoomLevel < 0 ||
              key.ZoomLevel >= _zoomExtents.Length)
              {
                return false;
              }
            ZoomExtent ze = _zoomExtents[key.ZoomLevel];
            if (!ze.IsValid || !ze.ContainsTile(key))
            {
                return false;
            }
            return true;
        }

        /// <summary>Determines whether the specified tile index is on the edge of the archive at its zoom level</summary>
        /// <param name="tileIndex">Index of the tile.</param>
        /// <returns>
        ///     <c>true</c> if the specified tile index is an edge tile; otherwise, <c>false</c>.
        /// </returns>
        public bool IsEdgeTile(OsmIndex tileIndex)
        {
            ZoomExtent ze = _zoomExtents[tileIndex.ZoomLevel];

            // The last tile number on an axis at this zoom: at zoom 3 there are 8 tiles, so it is
            // 7.
            int edgeIndex = (1 << tileIndex.ZoomLevel) - 1;
            // A tile on the archive boundary counts as an edge unless that boundary is also the
            // edge of the world at this zoom.
            if ((tileIndex.X != 0 && tileIndex.X == ze.FirstX) ||
                (tileIndex.X != edgeIndex && tileIndex.X == ze.LastX) ||
                (tileIndex.Y != 0 && tileIndex.Y == ze.FirstY) ||
                (tileIndex.Y != edgeIndex && tileIndex.Y == ze.LastY))
            {
                return true;
            }

            // if any adjoining tiles are missing, return true
            return !ContainsKey(tileIndex.MoveLeft().GetSanitized()) ||
                !ContainsKey(tileIndex.MoveRight().GetSanitized()) ||
                !ContainsKey(tileIndex.MoveUp().GetSanitized()) ||
                !ContainsKey(tileIndex.MoveDown().GetSanitized());
        }

        /// <summary>Gets the key for a particular index.</summary>
        /// <param name="index">The index.</param>
        public OsmIndex GetKeyForIndex(int index)
        {
            // Indices run from the first tile of the lowest zoom; each zoom's tile count is
            // subtracted until the index falls inside one extent.
            if (index < 0 || index > KeyCount)
            {
                throw new ArgumentException("Index out of range.");
            }
            for (int i = 0; i < _zoomExtents.Length; i++)
            {
                if (index < _zoomExtents[i].TileCount)
                {
                    ZoomExtent z = _zoomExtents[i];
                    // The reverse of row-major: within an extent 4 tiles wide, index 6 is row 1,
                    // column 2.
                    int y = (index / z.XTiles) + z.FirstY;
                    int x = (index % z.XTiles) + z.FirstX;
                    return new OsmIndex(z.ZoomLevel, x, y);
                }
                index -= _zoomExtents[i].TileCount;
            }
            throw new InvalidOperationException("Failed to match index.");
        }

        /// <summary>Sets the missing tile bit flag.</summary>
        /// <param name="index">The index.</param>
        public void SetMissingTile(OsmIndex index)
        {
            // Throws for a key outside the archive, so the bit index is always inside the bitmap.
            int tileIndex = GetIndexForKey(index);

            // Find the byte that corresponds to the tile index,
            int byteIdx = tileIndex / BYTES_PER_MISSING_SECTOR;
            int bitIdx = tileIndex % BYTES_PER_MISSING_SECTOR;

            // Set the appropriate bit 
            _missingTiles[byteIdx] |= (byte)(1 << bitIdx);

        }

        #endregion //IArchiveKeyProvider<OsmIndex> Members
    }
}
