/*
 * Tests login-mode persistence and the choice of route. The first test writes a LoginMode through
 * one WindowsLoginModeStorage and reads it back through a new one, so the value must travel
 * through the shared settings store rather than an instance field. After the delete, the stored
 * username must still be readable. The second test gives LoginModeService a stored mode for one
 * user and a mocked web client answering with another tenant. It checks that selecting
 * LoginModeChoice.Entra for a different username yields the looked-up tenant, not the stored one.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Common;
using Garvelin.Components.Authentication;
using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Authentication.Services;
using Garvelin.Components.Authentication.Windows;
using Garvelin.Components.Common;
using Garvelin.Components.Network;
using Moq;
using Xunit;

namespace Garvelin.MissionControl.Tests.Authentication
{
    [Collection("Settings store")]
    public class LoginModeStorageTests
    {
        /// <summary>
        /// The fixture is only taken so that xunit creates the shared settings store for this
        /// collection; nothing here uses it.
        /// </summary>
        public LoginModeStorageTests(Settings.SettingsStoreFixture store)
        {
        }

        [Fact]
        public void LoginModeIsStoredAndReadBackByAFreshStorage()
        {
            var mode = new LoginMode(true, "tenant-1", "app-1") { Username = "pilot@example.org" };
            // The write goes through an instance that is then dropped, and .Result blocks until
            // PutLoginMode reports success.
            Assert.True(new WindowsLoginModeStorage(Logging.Instance).PutLoginMode(mode, CancellationToken.None).Result);

            var storage = new WindowsLoginModeStorage(Logging.Instance);
            var read = storage.GetLoginMode(CancellationToken.None).Result;
            Assert.True(read.HasValue);
            Assert.True(read.DirectToIdentityProvider);
            Assert.Equal("tenant-1", read.TenantId);
            Assert.Equal("app-1", read.AppId);
            Assert.Equal("pilot@example.org", read.Username);

            // Deleting removes the mode but not the username, which GetStoredUsername still
            // returns afterwards.
            storage.DeleteLoginMode(CancellationToken.None).Wait();
            Assert.False(storage.GetLoginMode(CancellationToken.None).Result.HasValue);
            Assert.Equal("pilot@example.org", storage.GetStoredUsername());
        }

        /// <summary>
        /// Another user picks Entra on a machine where the last user's login mode is stored; the
        /// route is looked up for the new user.
        /// </summary>
        [Fact]
        public async Task EntraSignInOfAnotherUserLooksUpTheirTenant()
        {
            var stored = new LoginMode(true, "tenant-1", "app-1") { Username = "pilot1@example.org" };
            // The stored mode belongs to the first user, with tenant-1 and app-1, and is returned
            // for any token.
            var loginModes = Mock.Of<ILoginModeStorage>(s => s.GetLoginMode(It.IsAny<CancellationToken>()) == Task.FromResult(stored));
            var profiles = Mock.Of<IOAuthServiceProfileManager>(m => m.GetRemoteAuthUrlFromConfig(It.IsAny<string>(), It.IsAny<CancellationToken>())
                == Task.FromResult("https://id.example.org/realms/garvelin"));
            var web = new Mock<IObbetixWebClient>();
            // Every request gets a success response whose body carries status 104 and
            // tenant-2/app-2; the requested address is not checked.
            web.Setup(w => w.CreateRequest(It.IsAny<string>(), It.IsAny<IDictionary<string, string>>())).Returns(Mock.Of<IObbetixHttpWebRequest>());
            web.Setup(w => w.Send(It.IsAny<IObbetixHttpWebRequest>(), It.IsAny<CancellationToken>(), It.IsAny<System.Action<long, long>>()))
                .ReturnsAsync(Mock.Of<IObbetixHttpWebResponse>(r => r.IsSuccessStatusCode
                    && r.Content == Encoding.UTF8.GetBytes("{\"status\":104,\"entraId\":{\"tenantId\":\"tenant-2\",\"appId\":\"app-2\"}}")));
            var service = new LoginModeService(loginModes, web.Object, profiles, Mock.Of<ITalnotixLogManager>());
            // The username differs from the stored one, so the stored tenant-1 route must not be
            // reused.
            service.SelectLoginMode(LoginModeChoice.Entra, "pilot2@example.org");

            var mode = await service.GetLoginMode(CancellationToken.None);

            // Getting tenant-2 here shows the route came from the web lookup and not from storage.
            Assert.Equal("tenant-2", mode.TenantId);
            Assert.Equal("app-2", mode.AppId);
        }
    }
}
