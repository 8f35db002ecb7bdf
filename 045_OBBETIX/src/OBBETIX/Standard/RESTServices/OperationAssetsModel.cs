using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Renmeza.ClientServices.TransportJson;
using Garvelin.Components.Common;
using Renmeza.ServiceInterface;
using OBBETIX.Standard.RESTServices.DataTransferObjects;
using OBBETIX.Standard.RESTServices.Extensions;

namespace OBBETIX.Standard.RESTServices
{
    /// <summary>
    /// Keeps the current operation's assets for a bound view. RefreshAssets fetches them on a
    /// background task into a private list, and UpdateAssets rebuilds the public Assets snapshot,
    /// sorted by display name and filtered by AssetFilter, then raises property-changed so the view
    /// re-reads it. The continuation replaces the private list's contents, while UpdateAssets and
    /// the video lookup read it, each under a lock on that list. Failures are reported through the
    /// Notification and ReloadAssetsError events, not as exceptions. The class also resolves an
    /// asset's video URL, possibly through another loaded asset, and saves display-name aliases.
    /// </summary>
    public class OperationAssetsModel : NotifyPropertyChanged, IOperationAssetsModel
    {
        private readonly ITalnotixAssetManager _assetManager;
        private readonly ITalnotixLogManager _logManager;
        private readonly ITalnotixSettingsManager _settingsManager;
        /// <summary>
        /// Unfiltered, unsorted list of the last fetched assets. It is also the lookup source for
        /// reference assets, so assets hidden by AssetFilter still resolve.
        /// </summary>
        private readonly List<Asset> _operationAssets;
        private Asset _selectedAsset;
        private Predicate<Asset> _assetFilter;
        private bool _isRefreshingAssets;

        public event EventHandler<string> Notification;
        public event EventHandler ReloadAssetsError;

        public Asset SelectedAsset
        {
            get
            {
                return _selectedAsset;
            }
            set
            {
                if (_selectedAsset == value)
                {
                    return;
                }
                _selectedAsset = value;
                RaisePropertyChanged(nameof(SelectedAsset));
            }
        }

        public Predicate<Asset> AssetFilter
        {
            get
            {
                return _assetFilter;
            }
            // Setting a different predicate rebuilds Assets at once; null shows every loaded
            // asset.
            set
            {
                if (_assetFilter == value)
                {
                    return;
                }
                _assetFilter = value;
                UpdateAssets();
            }
        }

        /// <summary>
        /// Replaced by a new list on each UpdateAssets and never changed in place, so an
        /// enumeration already handed to a view is not altered by a later refresh.
        /// </summary>
        public IEnumerable<Asset> Assets
        {
            get;
            private set;
        }

        public bool IsRefreshingAssets
        {
            get
            {
                return _isRefreshingAssets;
            }
            set
            {
                if (_isRefreshingAssets == value)
                {
                    return;
                }
                _isRefreshingAssets = value;
                RaisePropertyChanged(nameof(IsRefreshingAssets));
            }
        }

        /// <summary>
        /// Read from the settings manager on every access and never announced through
        /// property-changed.
        /// </summary>
        public string OperationName
        {
            get
            {
                return _settingsManager.OperationName;
            }
        }

        public OperationAssetsModel(ITalnotixSettingsManager settingsManager, ITalnotixAssetManager assetManager, ITalnotixLogManager logManager)
        {
            _assetManager = assetManager;
            _logManager = logManager;
            _settingsManager = settingsManager;
            _operationAssets = new List<Asset>();
            // Runs before any fetch, so Assets starts as an empty list instead of null.
            UpdateAssets();
        }

        public void RefreshAssets()
        {
            // A call made while a refresh is running is ignored; the continuation clears the flag
            // whether the fetch succeeded or failed.
            if (IsRefreshingAssets)
            {
                return;
            }

            // Without an organisation there is nothing to query, so the failure is logged and
            // reported through both events before any background work starts.
            if (_settingsManager.OrganisationId.Equals(Guid.Empty))
            {
                _logManager.Log(TalnotixLogLevel.Error, "Unable to get operation assets due to organisation ID is being empty");
                RaiseNotification("Failed to load assets");
                ReloadAssetsError?.Invoke(this, EventArgs.Empty);
                return;
            }

            IsRefreshingAssets = true;
            // The fetch runs on the thread pool, so the events and property changes raised in the
            // continuation may arrive on a thread other than the caller's.
            Task.Run(() => GetOpertationAssets()).ContinueWith(task =>
            {
                if (task.IsCompleted && !task.IsFaulted)
                {
                    // Contents are replaced under the lock, so UpdateAssets and
                    // GetAssetVideoCapabilityUrl never see a half-filled list.
                    lock (_operationAssets)
                    {
                        _operationAssets.Clear();
                        _operationAssets.AddRange(task.Result);
                    }
                    // An empty result still reaches UpdateAssets, which clears Assets after the
                    // Nothing to load notice.
                    if (!_operationAssets.Any())
                    {
                        Notification?.Invoke(this, "Nothing to load");
                    }
                    UpdateAssets();
                }
                else
                {
                    // On this path the previous asset list stays in place; task.Exception carries
                    // the fetch failure.
                    _logManager.Log(TalnotixLogLevel.Error, "Unable to get operation assets due to error: " + task.Exception?.Message);
                    Notification?.Invoke(this, "Failed to load assets");
                    ReloadAssetsError?.Invoke(this, EventArgs.Empty);
                }
                IsRefreshingAssets = false;
            });
        }

        /// <summary>
        /// True when any capability item's capability has the tracker key as its Name; a null
        /// capability list gives false.
        /// </summary>
        public bool CheckAssetTrackerCapability(Asset asset)
        {
            var hasTrackerCapability = asset.AssetCapabilities?.Exists(x => x.AssetCapability.Name == AssetCapabilityItem.ASSET_CAP_TRACKER_KEY) ?? false;
            
            if (!hasTrackerCapability)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the URL parameter value or null. Example: asset A's video item references asset
        /// B, B is loaded, and B's own video item references nothing or B itself, so B's URL
        /// parameter is returned. If B's item points on to a third asset, or B is not loaded, the
        /// result is null, because only one level of reference is followed.
        /// </summary>
        public string GetAssetVideoCapabilityUrl(Asset asset)
        {
            string url = null;
            if (!(asset.AssetCapabilities?.Exists(x => x.AssetCapability.Name == AssetCapabilityItem.ASSET_CAP_VIDEO_KEY) ?? false))
            {
                return url;
            }
            var capability = asset.AssetCapabilities.Find(x => x.AssetCapability.Name == AssetCapabilityItem.ASSET_CAP_VIDEO_KEY);
            // An empty reference, or one pointing back at the asset, means the asset supplies its
            // own URL parameter.
            if (capability.ReferenceAssetId == Guid.Empty || capability.ReferenceAssetId == asset.Id)
            {
                url = asset.CapabilityParameters?.Find(x => x.Key == AssetCapabilityItem.VIDEO_CAP_PARAM_URL)?.Value;
            }
            else
            {
                Asset refAsset;
                lock (_operationAssets)
                {
                    // Searched in the unfiltered loaded list, so the result depends on the last
                    // completed refresh.
                    refAsset = _operationAssets.Where(x => x.Id == capability.ReferenceAssetId).FirstOrDefault();
                }
                if (refAsset != null && refAsset.AssetCapabilities != null)
                {
                    var refCapability = refAsset.AssetCapabilities.Find(x => x.AssetCapability.Name == AssetCapabilityItem.ASSET_CAP_VIDEO_KEY);
                    if (refCapability != null &&
                        (refCapability.ReferenceAssetId == Guid.Empty || refCapability.ReferenceAssetId == refAsset.Id))
                    {
                        url = refAsset.CapabilityParameters?.Find(x => x.Key == AssetCapabilityItem.VIDEO_CAP_PARAM_URL)?.Value;
                    }
                }
            }
            return url;
        }

        /// <summary>
        /// An unchanged alias makes no call. The local asset is updated only after the asset
        /// manager returns true, so a failed save leaves DisplayName as it was.
        /// </summary>
        public void UpdateAssetAlias(Asset asset, string alias)
        {
            if (asset.DisplayName == alias)
            {
                return;
            }
            Notification?.Invoke(this, "Saving asset alias");
            Task.Run(() => PatchAssetAlias(asset, alias)).ContinueWith(task =>
            {
                if (task.IsCompleted && !task.IsFaulted && task.Result)
                {
                    // The new name is written onto the shared asset object, then Assets is rebuilt
                    // so the sort by DisplayName reflects it, and SelectedAsset is announced again
                    // so bindings re-read the name even though the reference is unchanged.
                    asset.DisplayName = alias;
                    UpdateAssets();
                    RaisePropertyChanged(nameof(SelectedAsset));
                }
                else
                {
                    // When the manager returns false there is no exception, so the logged message
                    // ends with no reason.
                    _logManager.Log(TalnotixLogLevel.Error, "Unable to update asset due to error: " + task.Exception?.Message);
                    Notification?.Invoke(this, "Failed to save asset alias");
                    ReloadAssetsError?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// Returns an empty list without calling the asset manager when no operation is set; a null
        /// reply from the manager also becomes an empty list.
        /// </summary>
        private IEnumerable<Asset> GetOpertationAssets()
        {
            if (_settingsManager.OperationUid == Guid.Empty)
            {
                // Invalid operation ID.
                return new List<Asset>();
            }

            // The query is scoped by the organisation and operation IDs, passed as strings, with
            // null as the middle argument.
            var assets = _assetManager.GetAssetList(_settingsManager.OrganisationId.ToString(), null, _settingsManager.OperationUid.ToString());
            return assets?.ToAssets() ?? new List<Asset>();
        }

        private bool PatchAssetAlias(Asset asset, string alias)
        {
            return _assetManager.UpdateAssetAlias(_settingsManager.UserId, asset.Id, alias);
        }

        private void UpdateAssets()
        {
            List<Asset> assets;
            lock (_operationAssets)
            {
                // Sorts with the default string comparer, so null display names come first.
                assets = _operationAssets.OrderBy(asset => asset.DisplayName).ToList();
            }
            if (AssetFilter == null)
            {
                Assets = assets;
            }
            else
            {
                Assets = assets.FindAll(AssetFilter);
            }
            // Raised even when the contents did not change.
            RaisePropertyChanged(nameof(Assets));
        }

        private void RaiseNotification(string message)
        {
            Notification?.Invoke(this, message);
        }
    }
}
