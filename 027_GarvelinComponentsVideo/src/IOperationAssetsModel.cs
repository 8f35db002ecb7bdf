/*
 * Declares a bindable model over an operation's assets: the current selection and filter, a
 * refresh with its busy flag and error event, alias editing and capability lookups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Garvelin.Components.Video {
	public interface IOperationAssetsModel : INotifyPropertyChanged {
		Asset SelectedAsset { get; set; }
		Predicate<Asset> AssetFilter { get; set; }
		IEnumerable<Asset> Assets { get; }
		bool IsRefreshingAssets { get; }
		string OperationName { get; }

		event EventHandler<string> Notification;
		event EventHandler ReloadAssetsError;

		void RefreshAssets();
		void UpdateAssetAlias(Asset asset, string alias);
		bool CheckAssetTrackerCapability(Asset asset);
		string GetAssetVideoCapabilityUrl(Asset asset);
	}
}
