namespace PRITEDEX.Freedom.DataAccess.Mappers
{
    /// <summary>
    /// One row of the MAP table held in memory: a tile's file and its inner and outer bounds.
    /// </summary>
    internal class MapTileMetaData
    {
        public readonly int MapTileId;
        public readonly string FilePath;
        public readonly float LonLeft, LonRight, LatTop, LatBottom;
        public readonly float LonLeftOuter, LonRightOuter, LatTopOuter, LatBottomOuter;

        public MapTileMetaData(int mapTileId, string filePath, float lonLeft, float lonRight, float latTop, float latBottom,
                               float lonLeftOuter, float lonRightOuter, float latTopOuter, float latBottomOuter)
        {
            MapTileId = mapTileId;
            FilePath = filePath;
            LonLeft = lonLeft;
            LonRight = lonRight;
            LatTop = latTop;
            LatBottom = latBottom;
            LonLeftOuter = lonLeftOuter;
            LonRightOuter = lonRightOuter;
            LatTopOuter = latTopOuter;
            LatBottomOuter = latBottomOuter;
        }
    }
}
