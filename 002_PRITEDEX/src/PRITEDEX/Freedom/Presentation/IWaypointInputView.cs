/*
 * Exposes a single read-only IWaypoint taken from the view.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Presentation
{
    public interface IWaypointInputView
    {
        #region UI Properties
        IWaypoint GetWaypoint { get; }
        #endregion
    }
}
