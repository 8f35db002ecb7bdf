/*
 * The contract each vector entity meets: description and search text, a style id, point-index and
 * extent data, and text resources with a priority.
 */
using Garvelin.Components.Common;
using Garvelin.Vector.Domain;
using PRITEDEX.Freedom.Drawing;

namespace Garvelin.Vector
{
    public interface IVectorDefinition
    {
        [NotNull]
        string GetDescription();

        [NotNull]
        string GetSearchTerms();

        int GetStyleId();

        ResourceIndex PointsIndex { get; set; }

        RectangleF ShapeExtent { get; set; }

        VectorText[] TextResources { get; }

        int TextPriority { get; }
    }
}
