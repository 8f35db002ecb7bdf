using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Garvelin.Components.Common;
using Moq;
using OBBETIX.Standard.RESTServices;
using OBBETIX.Standard.RESTServices.DataTransferObjects;
using Xunit;

namespace Garvelin.MissionControl.Tests.Obbetix
{
    [Collection(BlockingCallsCollection.Name)]
    public class OperationAssetsModelTests
    {
        private static readonly Guid Organisation = Guid.NewGuid();
        private static readonly Guid Operation = Guid.NewGuid();

        private static ITalnotixSettingsManager Settings(Guid organisation) =>
            Mock.Of<ITalnotixSettingsManager>(s => s.OrganisationId == organisation && s.OperationUid == Operation);

        private static void RefreshAndWait(OperationAssetsModel model)
        {
            using (var done = new ManualResetEventSlim())
            {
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
            Assert.Equal(AssetCapabilityItem.ASSET_CAP_VIDEO_KEY, loaded[0].AssetCapabilities.Single().AssetCapability.Name);
            Assert.False(model.CheckAssetTrackerCapability(loaded[0]));
            // a legacy numeric group id becomes its operation Guid; text that is no id is dropped
            Assert.Equal(new[] { Guid.Parse("aa000005-0000-0000-0000-000000000042") }, loaded[1].Operations.Select(o => o.Id));

            model.AssetFilter = a => a.DisplayName.StartsWith("Z");
            Assert.Equal(new[] { zulu }, model.Assets.Select(a => a.Id));
        }

        [Fact]
        public void RefreshWithoutAnOrganisationReportsAnError()
        {
            var assetManager = new Mock<ITalnotixAssetManager>(MockBehavior.Strict);
            var logger = new Mock<ITalnotixLogManager>();
            var model = new OperationAssetsModel(Settings(Guid.Empty), assetManager.Object, logger.Object);
            var notes = new List<string>();
            var errors = 0;
            model.Notification += (s, note) => notes.Add(note);
            model.ReloadAssetsError += (s, e) => errors++;

            model.RefreshAssets();

            Assert.Equal(new[] { "Failed to load assets" }, notes);
            Assert.Equal(1, errors);
            Assert.False(model.IsRefreshingAssets);
            logger.Verify(l => l.Log(TalnotixLogLevel.Error, It.IsAny<string>()), Times.Once);
        }
    }
}
