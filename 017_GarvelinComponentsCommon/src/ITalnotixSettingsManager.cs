using System;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Provides the settings used for initialising components.
    /// </summary>
    public interface ITalnotixSettingsManager
    {
        /// <summary>
        /// Gets the organisation identifier.
        /// </summary>
        /// <value>The organisation identifier.</value>
        Guid OrganisationId { get; }

        /// <summary>
        /// Gets or sets the operation UUID.
        /// </summary>
        /// <value>The operation uuid.</value>
        Guid OperationUid { get; set; }

        /// <summary>
        /// The operation Id
        /// </summary>
        int OperationId { get; set; }

        /// <summary>
        /// Gets the name of the operation.
        /// </summary>
        /// <value>The name of the operation.</value>
        string OperationName { get; }

        /// <summary>
        /// Gets the user identifier.
        /// </summary>
        /// <value>The user identifier.</value>
        int UserId { get; }

        /// <summary>
        /// Gets the user UUID.
        /// </summary>
        /// <value>The user uuid.</value>
        Guid UserUid { get; }

        /// <summary>
        /// Gets the username.
        /// </summary>
        /// <value>The username.</value>
        string Username { get; }

        /// <summary>
        /// Gets the user alias.
        /// </summary>
        /// <value>The user alias.</value>
        string UserAlias { get; }

        /// <summary>
        /// Gets the default waypoint altitude.
        /// </summary>
        /// <value>The default waypoint altitude.</value>
        Distance DefaultWaypointAltitude { get; }

        /// <summary>
        /// Gets a value indicating whether obstructions asset layer is installed.
        /// </summary>
        /// <value>
        /// <c>true</c> if [obstructions installed]; otherwise, <c>false</c>.
        /// </value>
        bool ObstructionsInstalled { get; }

        /// <summary>
        /// Gets a value indicating whether we should show obstructions asset layer.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show obstructions]; otherwise, <c>false</c>.
        /// </value>
        bool ShowObstructions { get; }

        /// <summary>
        /// Gets the width in metres used for obstructions along a route plan.
        /// </summary>
        float ObstructionRoutePlanWidthMetres { get; }

        /// <summary>
        /// Gets the minimum obstruction height in metres.
        /// </summary>
        float ObstructionMinHeightMetres { get; }

        /// <summary>
        /// Gets a value indicating whether we should show terrain shading asset layer.
        /// </summary>
        /// <value>
        /// <c>true</c> if [show terrain shading]; otherwise, <c>false</c>.
        /// </value>
        bool ShowTerrainShading { get; }

        /// <summary>
        /// Gets or sets the display settings <see cref="IDisplaySettings"/>
        /// </summary>
        IDisplaySettings DisplaySettings { get; }

        /// <summary>
        /// Gets or sets the scope of application selected by user.
        /// </summary>
        /// <value>The App scope.</value>
        AppScope AppScope { get; }

        /// <summary>
        /// Gets the video server hostname.
        /// </summary>
        /// <value>The video server hostname.</value>
        string VideoServerHostname { get; }

        /// <summary>
        /// Gets the base server URL.
        /// </summary>
        /// <value>The base server URL.</value>
        string BaseServerUrl { get; }

        /// <summary>
        /// Gets a value indicating whether all network traffic is disabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable network traffic]; otherwise, <c>false</c>.
        /// </value>
        bool DisableNetworkTraffic { get; }

        /// <summary>
        /// Checks the network connection availability by checking the network state.
        /// </summary>
        /// <returns><c>true</c> if network is reachable (i.e. UDP packets can be sent), <c>false</c> otherwise</returns>
        bool HasInternetConnection { get; }

        /// <summary>
        /// Determine UI enable/disable state based on navigation validation
        /// </summary>
        bool NavigationValid { get; }

        /// <summary>
        /// Gets a value indicating whether the app is in trial mode.
        /// </summary>
        bool TrialMode { get; }

        /// <summary>
        /// Root directory path of Charts.
        /// </summary>
        string ChartsDirectory { get; }

        /// <summary>
        /// Root directory path of Terrain.
        /// </summary>
        string TerrainDirectory { get; }

        /// <summary>
        /// Root directory path of Postcodes.
        /// </summary>
        string PostcodesDirectory { get; }

        /// <summary>
        /// Root directory path of Data.
        /// </summary>
        string DataDirectory { get; }

        /// <summary>
        /// Root directory path of User Data.
        /// </summary>
        string UserDataDirectory { get; }

        /// <summary>
        /// Root directory path of Roaming User Data.
        /// </summary>
        string RoamingUserDataDirectory { get; }

        /// <summary>
        /// Root directory path of Vector Data.
        /// </summary>
        string VectorDataDirectory { get; }

        /// <summary>
        /// Root directory path of Overlays.
        /// </summary>
        string SubscriptionOverlaysDirectory { get; }

        /// <summary>
        /// Root directory path of Documents.
        /// </summary>
        string SubscriptionDocumentsDirectory { get; }

        /// <summary>
        /// Root directory path of Settings.
        /// </summary>
        string SettingsDirectory { get; }

        /// <summary>
        /// Timeline read time.
        /// </summary>
        DateTime TimelineRead { get; set; }

        /// <summary>
        /// A boolean indicating whether hotkey for events drawer is enabled or not.
        /// </summary>
        bool IsEventsHotkeysEnabled { get; set; }

        /// <summary>
        /// Resynced latest network settings.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task.</returns>
        Task ReloadNetworkSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Flags whether a validation needs to be rerun or performed.
        /// </summary>
        bool PreventNextValidation { get; set; }
    }
}
