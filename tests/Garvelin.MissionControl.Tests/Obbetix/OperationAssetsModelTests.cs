/*
 * Tests the operation assets model and its sidebar panel. A refresh loads the operation's assets,
 * sorts them by display name, maps their capabilities and operation ids, and applies the current
 * filter. The panel's search box sets that filter. A settings object with no organisation ends the
 * refresh with a notification, an error event and one logged error. RefreshAndWait blocks until
 * IsRefreshingAssets turns false, so the loaded state can be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Garvelin.Components.Common;
using Garvelin.MissionControl.Tests.DesktopUI;
using Garvelin.Windows.UI;
using Moq;
using OBBETIX.Standard.RESTServices;
using OBBETIX.Standard.RESTServices.DataTransferObjects;
using Xunit;

namespace Garvelin.MissionControl.Tests.Obbetix
{
    /// <summary>
    /// Tests in the same xunit collection never run in parallel, so these sleeps and waits are not
    /// squeezed by other blocking tests.
    /// </summary>
    [Collection(BlockingCallsCollection.Name)]
    public class OperationAssetsModelTests
    {
        /// <summary>
        /// New ids on each run; the asset manager mock below answers only these ids as strings.
        /// </summary>
        private static readonly Guid Organisation = Guid.NewGuid();
        private static readonly Guid Operation = Guid.NewGuid();

        private static ITalnotixSettingsManager Settings(Guid organisation) =>
            Mock.Of<ITalnotixSettingsManager>(s => s.OrganisationId == organisation && s.OperationUid == Operation);

        private static void RefreshAndWait(OperationAssetsModel model)
        {
            using (var done = new ManualResetEventSlim())
            {
                // Subscribed before RefreshAssets is called, so the switch back to not refreshing
                // can't be missed. The 5 second wait fails the test if the switch never comes.
                model.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(model.IsRefreshingAssets) && !model.IsRefreshingAssets)
                    {
                        done.Set();
                    }
                };
                model.RefreshAssets();
                Assert.True(done.Wait(5000));
            }
        }

        [Fact]
        public void RefreshLoadsTheOperationsAssetsSortedAndFiltered()
        {
            var zulu = Guid.NewGuid();
            var alpha = Guid.NewGuid();
            var assetManager = new Mock<ITalnotixAssetManager>();
            // The mock answers only this exact call, with null as the middle argument. The assets
            // come back in Zulu, Alpha order.
            assetManager.Setup(m => m.GetAssetList(Organisation.ToString(), null, Operation.ToString())).Returns(new List<AssetInfoV2>
            {
                new AssetInfoV2 { Id = zulu.ToString(), OrganisationId = Organisation.ToString(), DisplayName = "Zulu", Operations = new object[] { "42", "not an id" } },
                new AssetInfoV2
                {
                    Id = alpha.ToString(), OrganisationId = Organisation.ToString(), DisplayName = "Alpha",
                    NativeCapabilities = new AssetNativeCapabilities { Video = new AssetVideoCap { Url = "rtsp://127.0.0.1/alpha" } }
                },
            });
            var model = new OperationAssetsModel(Settings(Organisation), assetManager.Object, Mock.Of<ITalnotixLogManager>());

            RefreshAndWait(model);

            Assert.Equal(new[] { "Alpha", "Zulu" }, model.Assets.Select(a => a.DisplayName));
            var loaded = model.Assets.ToList();
            // Alpha's video URL gives it one capability, the video one. It has no tracker
            // capability, so the check returns false.
            Assert.Equal(AssetCapabilityItem.ASSET_CAP_VIDEO_KEY, loaded[0].AssetCapabilities.Single().AssetCapability.Name);
            Assert.False(model.CheckAssetTrackerCapability(loaded[0]));
            // a legacy numeric group id becomes its operation Guid; text that is no id is dropped
            Assert.Equal(new[] { Guid.Parse("aa000005-0000-0000-0000-000000000042") }, loaded[1].Operations.Select(o => o.Id));

            // Setting the filter applies it to the already loaded assets at once, with no second
            // refresh.
            model.AssetFilter = a => a.DisplayName.StartsWith("Z");
            Assert.Equal(new[] { zulu }, model.Assets.Select(a => a.Id));
        }

        [Fact]
        public void TheSidebarSearchBoxEmptiedAndLeftStillShowsEveryAsset()
        {
            var model = new Mock<IOperationAssetsModel>();
            model.SetupProperty(m => m.AssetFilter);
            var van = new Asset { DisplayName = "Van 7" };
            var previousContext = SynchronizationContext.Current;
            try
            {
                // SetupProperty makes the mocked AssetFilter behave as plain storage, so the test
                // reads back whatever the panel assigns.
                using (var panel = new AssetsSidebarPanel(model.Object))
                {
                    // Mono's forms context posts to the thread that first made one, not to this test's
                    // thread, and xunit's own context runs posts on the thread this test holds: with none,
                    // the box's pause resumes on the thread pool
                    SynchronizationContext.SetSynchronizationContext(null);
                    var search = ModalDialogs.Find<TextBox>(panel, "txtSearch");
                    // OnEnter and OnLeave are protected on Control, so they are invoked by
                    // reflection to run the box's focus handling without real keyboard focus.
                    void Raise(string focusEvent) => typeof(Control).GetMethod(focusEvent, BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(search, new object[] { EventArgs.Empty });
                    // entering the box clears the placeholder; the empty query is applied after the pause
                    Raise("OnEnter");
                    // Polls at most 100 times, 50 ms apart (about 5 seconds), pumping messages so
                    // the delayed filter can be applied.
                    for (int i = 0; i < 100 && model.Object.AssetFilter == null; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                    Assert.NotNull(model.Object.AssetFilter);

                    // leaving it empty brings the placeholder back
                    Raise("OnLeave");
                    Assert.Equal("Search Assets", search.Text);
                    // The placeholder is not treated as a query: the filter still accepts an asset
                    // whose name does not contain "Search Assets".
                    Assert.True(model.Object.AssetFilter(van));
                }
            }
            finally
            {
                // The context set above belongs to this thread, so it is put back for whatever
                // runs on the thread next.
                SynchronizationContext.SetSynchronizationContext(previousContext);
            }
        }

        [Fact]
        public void RefreshWithoutAnOrganisationReportsAnError()
        {
            // Strict, so any call to the asset manager throws instead of returning a default.
            var assetManager = new Mock<ITalnotixAssetManager>(MockBehavior.Strict);
            var logger = new Mock<ITalnotixLogManager>();
            var model = new OperationAssetsModel(Settings(Guid.Empty), assetManager.Object, logger.Object);
            var notes = new List<string>();
            var errors = 0;
            model.Notification += (s, note) => notes.Add(note);
            model.ReloadAssetsError += (s, e) => errors++;

            // No wait here: with Guid.Empty the error path has finished by the time RefreshAssets
            // returns, as the assertions straight after it show.
            model.RefreshAssets();

            Assert.Equal(new[] { "Failed to load assets" }, notes);
            Assert.Equal(1, errors);
            Assert.False(model.IsRefreshingAssets);
            logger.Verify(l => l.Log(TalnotixLogLevel.Error, It.IsAny<string>()), Times.Once);
        }
    }
}
