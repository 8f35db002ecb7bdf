/*
 * Write-only zoom state: the current level and how many levels exist.
 */
namespace PRITEDEX.Freedom.Presentation
{
    public interface IMapToolbarView
    {
        #region UI Properties
        int ZoomLevel { set; }

        int NumberOfZoomLevels { set; }
        #endregion
    }
}
