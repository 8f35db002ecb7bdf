/*
 * One map group: its id, code, zoom level, metres per pixel each way, image source and map series,
 * plus settable related groups and path id.
 */
using System.Collections.Generic;

namespace PRITEDEX.Freedom.Domain
{
    public interface IMapGroup
    {
        int Id { get; }
        double PixelHeightInMetres { get; }
        double PixelWidthInMetres { get; }
        int ZoomLevel { get; }
        string Code { get; }

        string ImageSource { get; }
        int MapSeriesId { get; }

        IList<int> RelatedGroups { get; set; }
        int PathId { get; set; }
    }
}
