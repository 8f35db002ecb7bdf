/*
 * View contract for a waypoint form, with every field passed as a raw string in both directions.
 * Format can only be read through this interface, so the CoordinateFormat comes from the view.
 */
using Garvelin.Components.Common;
using Garvelin.Charts;
using Garvelin.Charts.Management;
using PRITEDEX.Freedom.Domain;
using Garvelin.Core;

namespace PRITEDEX.Freedom.Presentation
{
    public interface IAddUserDefinedWaypointScreenView
    {
        #region Internal Properties

        CoordinateFormat Format { get; }
        #endregion

        #region UI Properties
        string Latitude { get; set; }
        string Longitude { get; set; }
        string Altitude { get; set; }
        string UDWPName { get; set; }
        string Identification { get; set; }
        string Frequency { get; set; }
        #endregion
    }
}
