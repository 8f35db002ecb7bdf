/*
 * Two terrain settings, each read and written as an OnOffAuto value.
 */
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Presentation
{
    public interface ITerrainScreenView
    {
        #region UI Properties
        OnOffAuto HeightAboveTerrain { get; set; }
        OnOffAuto TerrainAhead { get; set; }
        #endregion
    }
}
