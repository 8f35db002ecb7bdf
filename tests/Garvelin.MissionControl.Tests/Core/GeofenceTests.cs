/*
 * Builds an L-shaped geofence and checks whether points lie inside it, both directly and after a
 * save to XML and a read back.
 */
using System;
using System.IO;
using Garvelin.Core;
using Xunit;

namespace Garvelin.MissionControl.Tests.Core
{
    public class GeofenceTests
    {
        /// <summary>
        /// An L-shaped fence: its bounding box holds both points, the polygon only the first.
        /// </summary>
        private static Geofence LShape()
        {
            var fence = new Geofence();
            fence.AddPoint(50, 0);
            fence.AddPoint(50, 2);
            fence.AddPoint(51, 2);
            fence.AddPoint(51, 1);
            fence.AddPoint(52, 1);
            fence.AddPoint(52, 0);
            return fence;
        }

        /// <summary>
        /// The fence's lower bar spans 50 to 51 and covers 0 to 2, so 50.5/1.5 is inside. Between
        /// 51 and 52 the fence covers only 0 to 1, so 51.5/1.5 falls in the notch even though it
        /// lies inside the bounding box.
        /// </summary>
        [Fact]
        public void FenceContainsAPointInsideAndNotOneInItsNotch()
        {
            var fence = LShape();

            Assert.True(fence.IsLocationInGeofence(50.5, 1.5));
            Assert.False(fence.IsLocationInGeofence(51.5, 1.5));
        }

        [Fact]
        public void FenceReadBackFromItsFileWithoutTriggerOrActionGetsTheDefaults()
        {
            var fence = LShape();
            // The test expects the title read back to be this file name without its extension.
            string path = Path.Combine(Path.GetTempPath(), "Home field" + Geofence.FileExtension);
            fence.SaveToXml(path);
            try
            {
                var read = Geofence.FromXmlFile(path);

                Assert.Equal("Home field", read.Title);
                // LShape sets neither trigger nor action, so the values read back are the
                // defaults.
                Assert.Equal(GeofenceTrigger.Entering, read.Trigger);
                Assert.Equal(GeofenceAction.MessageAlert, read.ActionOnTriggering);
                Assert.True(read.IsLocationInGeofence(50.5, 1.5));
            }
            finally
            {
                // The finally block deletes the temporary file even when an assertion fails.
                File.Delete(path);
            }
        }
    }
}
