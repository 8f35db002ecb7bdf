using Foundation;
using Xunit;

namespace Garvelin.MissionControl.Tests.UIKit
{
    public class ViewAndTimerTests
    {
        [Fact]
        public void ATimerIsValidUntilItIsInvalidated()
        {
            var timer = NSTimer.CreateScheduledTimer(60, t => { });
            Assert.True(timer.IsValid);

            timer.Invalidate();
            Assert.False(timer.IsValid);
        }
    }
}
