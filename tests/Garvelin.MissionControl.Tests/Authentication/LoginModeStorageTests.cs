using System.Threading;
using Garvelin.Common;
using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Authentication.Windows;
using Xunit;

namespace Garvelin.MissionControl.Tests.Authentication
{
    [Collection("Settings store")]
    public class LoginModeStorageTests
    {
        public LoginModeStorageTests(Settings.SettingsStoreFixture store)
        {
        }

        [Fact]
        public void LoginModeIsStoredAndReadBackByAFreshStorage()
        {
            var mode = new LoginMode(true, "tenant-1", "app-1") { Username = "pilot@example.org" };
            Assert.True(new WindowsLoginModeStorage(Logging.Instance).PutLoginMode(mode, CancellationToken.None).Result);

            var storage = new WindowsLoginModeStorage(Logging.Instance);
            var read = storage.GetLoginMode(CancellationToken.None).Result;
            Assert.True(read.HasValue);
            Assert.True(read.DirectToIdentityProvider);
            Assert.Equal("tenant-1", read.TenantId);
            Assert.Equal("app-1", read.AppId);
            Assert.Equal("pilot@example.org", read.Username);

            storage.DeleteLoginMode(CancellationToken.None).Wait();
            Assert.False(storage.GetLoginMode(CancellationToken.None).Result.HasValue);
            Assert.Equal("pilot@example.org", storage.GetStoredUsername());
        }
    }
}
