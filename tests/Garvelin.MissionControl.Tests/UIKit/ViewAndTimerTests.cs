/*
 * Checks two UIKit behaviours. A scheduled timer reports valid until Invalidate is called, and a
 * stepper keeps the frame passed to its constructor.
 */
using CoreGraphics;
using Foundation;
using UIKit;
using Xunit;

namespace Garvelin.MissionControl.Tests.UIKit
{
    public class ViewAndTimerTests
    {
        [Fact]
        public void ATimerIsValidUntilItIsInvalidated()
        {
            // A 60-second interval with an empty callback, so only the validity flag is under
            // test.
            var timer = NSTimer.CreateScheduledTimer(60, t => { });
            Assert.True(timer.IsValid);

            timer.Invalidate();
            Assert.False(timer.IsValid);
        }

        [Fact]
        public void AStepperTakesTheFrameItIsCreatedWith()
        {
            using (var stepper = new UIStepper(new CGRect(10, 20, 94, 29)))
            {
                Assert.Equal(new CGRect(10, 20, 94, 29), stepper.Frame);
            }
        }
    }
}
