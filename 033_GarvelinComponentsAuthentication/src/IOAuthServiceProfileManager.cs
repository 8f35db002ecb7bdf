/*
 * Supplies the current service profile and raises ProfileChanged. It resolves an authority URL
 * asynchronously, either from a named configuration or from a live services server URL;
 * LoginModeService uses both lookups.
 */
using System.Threading;
using System.Threading.Tasks;
using System;


namespace Garvelin.Components.Authentication
{
    public interface IOAuthServiceProfileManager
    {
        event EventHandler ProfileChanged;

        IOAuthServiceProfile GetProfile();

        Task<string> GetRemoteAuthUrlFromConfig(string configName, CancellationToken cancellationToken);
        Task<string> GetRemoteAuthUrlFromLiveServicesUrl(string liveServicesServerUrl, CancellationToken cancellationToken);
    }
}
