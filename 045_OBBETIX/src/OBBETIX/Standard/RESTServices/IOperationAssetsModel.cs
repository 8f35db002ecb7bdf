/*
 * Contract for a view model that raises PropertyChanged and holds a list of assets with a selected
 * asset and a filter predicate. It refreshes the list on demand and updates aliases, and it
 * reports back through the Notification and ReloadAssetsError events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBBETIX.Standard.RESTServices.DataTransferObjects;

namespace OBBETIX.Standard.RESTServices
{
    public interface IOperationAssetsModel : INotifyPropertyChanged
    {
        #region Properties

        Asset SelectedAsset { get; set; }
        Predicate<Asset> AssetFilter { get; set; }
        IEnumerable<Asset> Assets { get; }
        bool IsRefreshingAssets { get; }
        string OperationName { get; }

        #endregion Properties

        #region Methods

        void RefreshAssets();
        void UpdateAssetAlias(Asset asset, string alias);
        bool CheckAssetTrackerCapability(Asset asset);
        string GetAssetVideoCapabilityUrl(Asset asset);

        #endregion Methods

        #region Events

        event EventHandler<string> Notification;
        event EventHandler ReloadAssetsError;

        #endregion Events
    }
}
