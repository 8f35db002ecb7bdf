/*
 * Reads a map group and map data from an update file using a path, regCode and iv bytes, and
 * exposes the updated projection, group and tile.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{

    public interface IMapUpdate
    {
        void ReadMapGroup(string file, string updatePath, string regCode, byte[] iv);
        string ReadMapData(string file, string updatePath, string regCode, byte[] iv);

        IMapProjection ProjectionUpdate { get; }
        IMapGroup MapGroupUpdate { get; }
        MapTile MapTileUpdate { get; }
    }
}
