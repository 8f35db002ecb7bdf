/*
 * Settings contract exposing organisation, operation and user identity; map display options such
 * as waypoint altitude, obstructions, terrain shading and prediction lines; server and video
 * hostnames; network flags; and data directories. Only OperationUid, OperationId and TimelineRead
 * can be set. ReloadNetworkSettings is the one asynchronous member and takes an optional
 * CancellationToken.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talnotix.Core
{
    public interface ITalnotixSettingsManager
    {
        Guid OrganisationId { get; }
        /// <summary>
        /// The operation is identified both by a Guid and by an int, and each can be set on its
        /// own.
        /// </summary>
        Guid OperationUid { get; set; }
        int OperationId { get; set; }
        string OperationName { get; }

        int UserId { get; }

        Garvelin.Components.Common.Distance DefaultWaypointAltitude { get; }

        bool ObstructionsInstalled { get; }
        bool ShowObstructions { get; }
        float ObstructionRoutePlanWidthMetres { get; }
        float ObstructionMinHeightMetres { get; }

        IDisplaySettings DisplaySettings { get; }

        bool ShowTerrainShading { get; }
        Garvelin.Components.Common.AppScope AppScope { get; }
        string VideoServerHostname { get; }
        string BaseServerUrl { get; }

        bool DisableNetworkTraffic { get; }
        bool HasInternetConnection { get; }
        bool NavigationValid { get; }
        bool TrialMode { get; }

        string ChartsDirectory { get; }
        string TerrainDirectory { get; }
        string PostcodesDirectory { get; }
        string DataDirectory { get; }
        string UserDataDirectory { get; }
        string RoamingUserDataDirectory { get; }
        string VectorDataDirectory { get; }
        string SubscriptionOverlaysDirectory { get; }
        string SubscriptionDocumentsDirectory { get; }

        string SettingsDirectory { get; }

        DateTime TimelineRead { get; set; }

        Task ReloadNetworkSettings(CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// PredictionLineLength comes with a PredictionMode whose values are Minutes and NauticalMiles.
    /// </summary>
    public interface IDisplaySettings
    {
        int PredictionLineLength { get; }
        PredictionMode PredictionLineMode { get; }
    }

    public enum PredictionMode
    {
        Minutes,
        NauticalMiles
    }
}
