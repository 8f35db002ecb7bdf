using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Garvelin.Common;
using Garvelin.Components.Authentication;
using Garvelin.Core;
using Garvelin.iOS.Settings;
using PRITEDEX.Freedom.Desktop.UI;

namespace Garvelin.MissionControl.Tests
{
    /// <summary>
    /// The program's shared service context (UIContext.Actx), set once per process: the container
    /// the start builds (McServiceProvider.Create), on the settings' Custom server (this machine)
    /// whose web API is <see cref="ServerUrl"/>, which a test points at its listener on 127.0.0.1.
    /// A signed-in user's access token is stored, so requests go out as after the user's sign-in.
    /// </summary>
    internal static class ClientContext
    {
        private static readonly object s_lock = new object();
        private static string s_serverUrl = "http://127.0.0.1:9/";

        public static string ServerUrl
        {
            get { return s_serverUrl; }
            set
            {
                s_serverUrl = value;
                var network = NetworkSettings.Current;
                network.CustomConfig.LiveServicesServerUrl = value;
                network.CustomConfig.LiveServicesServerIp = "127.0.0.1";
                network.CustomConfig.OAuth2AuthorityUrl = "http://127.0.0.1:9/realms/garvelin";
                network.SetConfiguration(NetworkSettings.CUSTOM_CONFIG_NAME);
                SettingsManager.ReloadNetworkSettings();
            }
        }

        public static void Ensure()
        {
            lock (s_lock)
            {
                if (UIContext.Actx != null)
                {
                    return;
                }
                ServerUrl = s_serverUrl;
                McServiceProvider.Create();
                StoreAccessToken("token-1");
            }
        }

        /// <summary>
        /// Stores an access token as the sign-in stores the user's.
        /// </summary>
        public static void StoreAccessToken(string token)
        {
            var credentials = new OidcCredentials { AccessToken = token, AccessTokenExpiration = DateTimeOffset.UtcNow.AddDays(1) };
            UIContext.Actx.GetService<IOidcCredentialsStorage>().PutCredentials(credentials, CancellationToken.None).Wait();
        }

        /// <summary>
        /// Disposes a test's main window. The program has one for its whole run; the route
        /// planner that every RoutePlannerTab shares is taken out first, as the next test's
        /// window takes it in again, and the window's ORBAT panel stops listening to the ORBAT
        /// singleton, so later tests' packets do not reach a disposed window.
        /// </summary>
        public static void DisposeMainForm(GarvelinMainForm form)
        {
            RoutePlannerTab.RoutePlannerControl.Parent = null;
            RemoveHandlersOf(form, OrbatManager.Instance);
            RemoveHandlersOf(form, OrbatManager.Instance.SituationalData);
            form.Dispose();
        }

        private static void RemoveHandlersOf(Form form, object source)
        {
            foreach (var sourceEvent in source.GetType().GetEvents())
            {
                var field = source.GetType().GetField(sourceEvent.Name, BindingFlags.Instance | BindingFlags.NonPublic);
                var handlers = field?.GetValue(source) as Delegate;
                foreach (var handler in handlers?.GetInvocationList() ?? new Delegate[0])
                {
                    if (handler.Target is Control control && control.FindForm() == form)
                        sourceEvent.RemoveEventHandler(source, handler);
                }
            }
        }
    }
}
