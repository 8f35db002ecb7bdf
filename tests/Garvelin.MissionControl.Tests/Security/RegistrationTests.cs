/*
 * Checks that a registration code is four dash-joined groups of five characters from a limited
 * alphabet, and that neither a fixed code nor the registration code itself unlocks.
 */
using Garvelin.Security;
using Xunit;

namespace Garvelin.MissionControl.Tests.Security
{
    public class RegistrationTests
    {
        [Fact]
        public void DeviceGetsARegistrationCodeAndAWrongUnlockCodeIsRefused()
        {
            var code = SecurityService.GetRegistrationCode();
            Assert.Matches("^[3-9BCDFGHJKLMNPQRTVWXY]{5}(-[3-9BCDFGHJKLMNPQRTVWXY]{5}){3}$", code);

            Assert.False(SecurityService.AttemptUnlock("33333-33333-33333-33333"));
            Assert.False(SecurityService.AttemptUnlock(code));
        }
    }
}
