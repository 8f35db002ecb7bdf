/*
 * Adds a read-only map centre Location to the IAirspaceView show/hide methods.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Presentation
{
    public interface IMapWindowView : IAirspaceView
    {
        #region Internal Properties
        Location CenterLocation { get; }

        #endregion
    }
}
