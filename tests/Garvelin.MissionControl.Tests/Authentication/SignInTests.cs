using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Threading;
using Garvelin.Common;
using Garvelin.Components.Authentication;
using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Authentication.Services;
using Garvelin.Components.Authentication.Windows;
using Garvelin.Components.Authentication.Windows.Services;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Services;
using Garvelin.Components.Network;
using Garvelin.Components.Network.Factories;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Core;
using Garvelin.MissionControl.Tests.ThunderCloud;
using Moq;
using Xunit;

namespace Garvelin.MissionControl.Tests.Authentication
{
    /// <summary>
    /// The start's sign-in and user validation against the web service stand-in: the login window
    /// (WebAuthenticatorBrowserForm on the WebView2 stand-in) that the program's OIDC service opens,
    /// and the ids of the validated user stored where the program reads them.
    /// </summary>
    public class SignInTests
    {
        [Fact]
        public void SignInCompletesInTheLoginWindowWithTheServersUser()
        {
            using (var host = new WebServiceHost(signInUser: "pilot2"))
            using (var mainWindow = new Form())
            using (var timeout = new System.Windows.Forms.Timer { Interval = 60000 })
            {
                var logger = Mock.Of<ITalnotixLogManager>();
                var profile = Mock.Of<IOAuthServiceProfile>(p => p.AuthorityUrl == host.Url + "realms/garvelin" && p.ClientId == "YOUR_CLIENT_ID"
                    && p.Scope == "openid profile email offline_access" && p.RedirectUrl == "panda:/authenticated");
                var profiles = Mock.Of<IOAuthServiceProfileManager>(m => m.GetProfile() == profile);
                // The factory receives the main window as the current top form and a dispatcher
                // for this thread, the one that runs ShowDialog's message loop.
                var factory = new WindowsOidcServiceFactory(Mock.Of<IWindowsCurrentTopForm>(f => f.Form == mainWindow),
                    new WindowsMainThreadDispatcher(Dispatcher.CurrentDispatcher, logger), Mock.Of<ITalnotixSettingsManager>(), logger, Mock.Of<IObbetixWebClient>());
                // An empty LoginMode is returned for any read.
                var loginModes = Mock.Of<ILoginModeStorage>(s => s.GetLoginMode(It.IsAny<CancellationToken>()) == Task.FromResult(new LoginMode()));
                var controller = new OAuthController(factory, profiles, new MemoryCredentialsStorage(), logger, Mock.Of<ITaskLauncherService>(), loginModes,
                    new LoginModeService(loginModes, Mock.Of<IObbetixWebClient>(), profiles, logger));

                Task<IOAuthCredentials> signIn = null;
                // The timer ticks on the UI thread, so closing the window ends ShowDialog even if
                // the sign-in hangs; the completion check below then fails with its message.
                timeout.Tick += (s, e) => mainWindow.Close();
                mainWindow.Shown += (s, e) =>
                {
                    timeout.Start();
                    // Running the sign-in on a pool thread leaves the UI thread free to pump
                    // messages for the login window.
                    signIn = Task.Run(() => controller.GetOAuthCredentials(CancellationToken.None));
                    // The continuation runs whether the sign-in succeeded or failed, and
                    // BeginInvoke moves the close onto the window's own thread.
                    signIn.ContinueWith(t => mainWindow.BeginInvoke((Action)mainWindow.Close));
                };
                mainWindow.ShowDialog();

                Assert.True(signIn.IsCompleted, "the sign-in did not complete");
                Assert.False(string.IsNullOrEmpty(signIn.Result.AccessToken));
                // The username comes from the user that the host was told to sign in.
                Assert.Equal("pilot2", signIn.Result.Username);
            }
        }

        [Fact]
        public void ValidatedUsersIdsAreStoredWhereTheProgramReadsThem()
        {
            // This builds the shared service context once per process; the settings service read
            // below comes from it.
            ClientContext.Ensure();
            using (var host = new WebServiceHost(users: "pilot1", mission: ""))
            {
                // pilot1 (user 1) in the mission 7 of supergroup 5, with its drawing group 30
                var mission = Guid.NewGuid();
                host.LiveComms.AddGroup(30, 3);
                // User 1 is put into group 30, into supergroup 5 with class 0, and into set 7. Set
                // 7 belongs to supergroup 5, with drawing group 30 and the new Guid as its Uid,
                // and the assertions read these values back.
                host.LiveComms.Execute("INSERT INTO GroupUsers (UserId, GroupId) VALUES (1, 30)");
                host.LiveComms.Execute("INSERT INTO SupergroupUsers (UserId, SupergroupId, ClassId) VALUES (1, 5, 0)");
                host.LiveComms.Execute("INSERT INTO SupergroupSets (Id, SupergroupId, Name, LocationGroupId, DrawingGroupId, AnnotationGroupId, DefaultClassId, Uid, CreatedDate) " +
                    "VALUES (7, 5, 'Alpha', 0, 30, 0, 0, @p0, '2024-01-01 00:00:00')", mission.ToString());
                host.LiveComms.Execute("INSERT INTO SupergroupSetUsers (UserId, SetId) VALUES (1, 7)");

                var logger = Mock.Of<ITalnotixLogManager>();
                // The token is an unsigned JWT whose header says alg none, whose payload has sub 1
                // and an exp one hour ahead, and whose signature after the trailing dot is empty;
                // sub 1 matches the seeded user 1.
                var token = Base64Url("{\"alg\":\"none\"}") + "." + Base64Url($"{{\"sub\":\"1\",\"typ\":\"Bearer\",\"exp\":{DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds()}}}") + ".";
                var auth = Mock.Of<IOAuthController>(a => a.GetOAuthCredentials(It.IsAny<CancellationToken>()) == Task.FromResult<IOAuthCredentials>(new OAuthCredentials { AccessToken = token }));
                var webClient = new OidcThunderCloudWebClient(auth, new ObbetixHttpClient(new HttpClientFactory(logger), logger, true), logger);
                var service = new ThunderCloudService(Guid.NewGuid(), webClient, new XmlSerialisationService(logger),
                    Mock.Of<ITalnotixSettingsManager>(s => s.BaseServerUrl == host.Url && s.HasInternetConnection), logger);
                var settings = UIContext.Actx.GetService<ITalnotixSettingsManager>();

                // off the UI thread, as the start calls it: a wait with a timeout never runs the task on this thread
                var validation = Task.Run(() => service.GetUserSubscriptions());
                // The test waits at most 60 seconds; a false result fails the test instead of
                // blocking it.
                Assert.True(validation.Wait(60000));
                Program.StoreValidatedUser(validation.Result, settings);

                Assert.Equal(1, SettingsManager.ThunderCloudUserId);
                Assert.Equal(30, SettingsManager.ThunderCloudGroupId);
                Assert.Equal("group30", SettingsManager.ThunderCloudGroupName);
                Assert.Equal(5, SettingsManager.ThunderCloudSupergroupId);
                // The operation id and uid are taken from set 7's Id and Uid columns.
                Assert.Equal(7, settings.OperationId);
                Assert.Equal(mission, settings.OperationUid);
                Assert.True(SettingsManager.ThunderCloudUserValidated);
            }
        }

        /// <summary>
        /// Produces the URL-safe base64 that JWT segments use. For example, the 14-byte header
        /// {"alg":"none"} encodes to eyJhbGciOiJub25lIn0=, and trimming the padding leaves
        /// eyJhbGciOiJub25lIn0.
        /// </summary>
        private static string Base64Url(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
