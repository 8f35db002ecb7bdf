using System.Collections.Generic;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    ///   Maps a group of Maps presented with the same zoom level
    ///   to it's corresponding group if imagemosaic seen as a whole.
    ///   Example: A zoomlevel on 6 could be represented by 6 maps
    ///   each added to an imagemosaic and reseen as one.
    /// </summary>
    public class MapGroup : IMapGroup
    {
        #region Constructors (1)

        /// <summary>
        /// PathId starts equal to id but can be reassigned, while Id stays fixed.
        /// </summary>
        public MapGroup(int id, double pixelHeightInMetres, double pixelWidthInMetres, int zoom, string code,
            string imageSource, int mapSeriesId)
        {
            _id = id;
            PathId = id;
            _pixelHeightInMetres = pixelHeightInMetres;
            _pixlelWidthInMetres = pixelWidthInMetres;
            _zoomLevel = zoom;
            _code = code;
            _imageSource = imageSource;
            _mapSeriesId = mapSeriesId;
        }

        #endregion Constructors

        #region Properties (9)

        public string Code { get { return _code; } }

        public int ZoomLevel { get { return _zoomLevel; } }

        public int Id { get { return _id; } }
        /// <summary>
        /// The only member besides RelatedGroups that can change after construction.
        /// </summary>
        public int PathId { get; set; }
        public double PixelHeightInMetres { get { return _pixelHeightInMetres; } }

        public double PixelWidthInMetres { get { return _pixlelWidthInMetres; } }

        public string ImageSource { get { return _imageSource; } }
        public int MapSeriesId { get { return _mapSeriesId; } }


        /// <summary>
        /// Null until assigned. The list is kept by reference, not copied.
        /// </summary>
        public IList<int> RelatedGroups { get { return _relatedGroups; } set { _relatedGroups = value; } }

        #endregion Properties

        #region Variables (8)

        private readonly double _pixelHeightInMetres;
        private readonly double _pixlelWidthInMetres;
        private readonly int _id;
        private readonly int _zoomLevel;
        private readonly string _code;
        private readonly string _imageSource;
        private readonly int _mapSeriesId;
        private IList<int> _relatedGroups;

        #endregion Variables
    }
}
