/*
 * Keeps one process-wide set of points of interest (POIs) in two local XML stores and keeps them
 * in step with a remote service. The version-2 store is always used; the version-3 store exists
 * only on Product.Atlas and Product.AtlasPilotLite and is scoped to the current operation. Each
 * edit is saved to disk at once and then resets a 2-second one-shot upload timer. A 5-second
 * one-shot sync timer drives downloads, which are merged into the local stores by ModifiedDate and
 * uploaded again when anything changed. Deleted items are only flagged until an upload succeeds; a
 * repeating timer moves moving POIs, and cordons marked as geofences are rebuilt as circular
 * geofences whenever a hash of them changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Garvelin.Charts.Management;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Core;
using Garvelin.IO.Serialisation;
using Garvelin.Shapes;
using CoreGraphics;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.RoutePlan
{
	/// <summary>
	/// Singleton: the constructor is private and callers reach the object through Instance.
	/// </summary>
	public class PointOfInterestManager
	{
		//singleton stuff
		private static readonly Lazy<PointOfInterestManager_LazyInstanceFactory> s_lazyInstance = new Lazy<PointOfInterestManager_LazyInstanceFactory>(() => new PointOfInterestManager_LazyInstanceFactory());
		/// <summary>
		/// Builds the object on first access. If the constructor throws, the error is logged and
		/// null is returned, and because _instance stays null the next access tries again.
		/// </summary>
		public static PointOfInterestManager Instance
		{
			get { return s_lazyInstance.Value.GetInstanceOrDefault(); }
		}
		
		/// <summary>
		/// Holds the single instance behind a static lock, so concurrent first accesses construct
		/// only one manager.
		/// </summary>
		private class PointOfInterestManager_LazyInstanceFactory
		{
			private static readonly object s_lockInstance = new object();
			private PointOfInterestManager _instance;
			
			public PointOfInterestManager GetInstanceOrDefault()
			{
				lock (s_lockInstance)
				{
					try
					{
						if (_instance == null)
						{
							_instance = new PointOfInterestManager();
						}
					}
					catch (Exception e)
					{
						Logging.Instance.LogError("PointOfInterestManager_LazyInstanceFactory", e.Message);
					}
					return _instance;
				}
			}
		}
		
		/// <summary>
		/// Raised on each tick of the moving-POI timer after positions are recomputed, including
		/// when _store3 is null.
		/// </summary>
		public event EventHandler MovingPointsOfInterestUpdated;
		/// <summary>
		/// Raised from the upload callback whether or not the service reported an error.
		/// </summary>
		public event EventHandler SendToServerComplete;
		/// <summary>
		/// Raised by UploadPOIs when there is no usable connection or POI syncing is turned off.
		/// </summary>
		public event EventHandler ServerUnavailable;
		
		/// <summary>
		/// Version-2 store; LoadPoiStore always assigns it, and it is the lock object for all
		/// version-2 edits.
		/// </summary>
		private PointsOfInterestStore _store;
		/// <summary>
		/// Version-3 store; stays null except on Product.Atlas and Product.AtlasPilotLite, which is
		/// why most callers check it for null.
		/// </summary>
		private PointsOfInterest3Store _store3;
		private readonly IThunderCloudService _thunderCloudService;

		/// <summary>
		/// Set by every version-3 change and cleared only after a successful version-3 upload;
		/// UploadPOIs skips the version-3 upload while it is false.
		/// </summary>
		private bool _localChangesExist;
		/// <summary>
		/// Reset by PushPointsOfInterestToServer and RequestSynchronisePois; when they elapse they
		/// run the upload and the sync.
		/// </summary>
		private OneShotTimer _oneShotUploadTimer, _oneShotSyncTimer;
		private RepeatingTimer _movingPoiTimer;

		/// <summary>
		/// On Product.Atlas and Product.AtlasPilotLite this is the dedicated POI directory,
		/// otherwise the general data directory. Every store, SaveAs and file-listing path is built
		/// from it.
		/// </summary>
		public static string StoreFolder 
		{
			get
			{
				if (SettingsManager.Product == Product.Atlas || SettingsManager.Product == Product.AtlasPilotLite)
				{
					return DocumentManager.Instance.PointsOfInterestDirectory;
				}
				return DocumentManager.Instance.DataDirectory;
			}
		}
		
		public static string StorePath 
		{
			get { return Path.Combine(StoreFolder, "PointsOfInterest.xml"); }
		}
		public static string Store3Path
		{
			get { return Path.Combine(StoreFolder, "PointsOfInterest3.xml3"); }
		}
		public static string OldStorePath 
		{ 
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PointsOfInterest.xml"); }
		}

		/// <summary>
		/// Lower-case file names that IsSystemFile matches after lower-casing its input.
		/// </summary>
		private readonly List<string> _systemFiles = new List<string>
		{ 
			"pointsofinterest.xml",
			"movingpointsofinterest.xml",
			"pointsofinterest3.xml3"
		};

		/// <summary>
		/// Raised by SynchronisePois: Complete only on the version-3 path after a merge, Incomplete
		/// when there is no connection or syncing is off.
		/// </summary>
		public Action SynchronisePoisComplete, SynchronisePoisIncomplete;

		/// <summary>
		/// Last cordon sum computed by CheckUpdateCordonGeofences. It starts at 0, so a first check
		/// that finds no geofenced cordons does not call UpdateCordonGeofences.
		/// </summary>
		private long _cordonsHash;

		/// <summary>
		/// Geofences keyed by latitude, longitude, cordon name and radius, so unchanged cordons
		/// reuse their polygon instead of being recomputed.
		/// </summary>
		private readonly Dictionary<string, Geofence> _cordonGeofenceCache = new Dictionary<string, Geofence>();

		/// <summary>
		/// The timers must exist before LoadPoiStore runs, because it calls
		/// StartOrStopMovingPoiTimer, which starts or stops _movingPoiTimer.
		/// </summary>
		private PointOfInterestManager()
		{
			_thunderCloudService = UIContext.Actx.GetService<IThunderCloudService>(false);
			_oneShotUploadTimer = new OneShotTimer(2000, OnUploadTimerElapsed);
			_oneShotSyncTimer = new OneShotTimer(5000, OnSyncTimerElapsed);
			_movingPoiTimer = new RepeatingTimer(5000, OnMovingPoiUpdateTimerElapsed, "moving-poi");
			
			LoadPoiStore();
			
			DocumentManager.Instance.SyncronisationComplete += HandleSyncronisationComplete;
			Reachability2.Instance.ReachabilityUpdated += HandleReachabilityUpdated;
			// Product.AtlasPilot schedules a sync at start-up; the other products wait for
			// DocumentManager to report a completed synchronisation.
			if (SettingsManager.Product == Product.AtlasPilot)
			{
				RequestSynchronisePois();
			}
		}

		// Public for testability
		public void LoadPoiStore()
		{
			// A failure to create the folder is only logged; FromFile still runs afterwards.
			if (!Directory.Exists(StoreFolder))
			{
				try
				{
					Directory.CreateDirectory(StoreFolder);
				}
				catch (Exception e)
				{
					Logging.Instance.LogError("Failed to create POI folder " + StoreFolder, e);
				}
			}
			PointsOfInterestStore store = PointsOfInterestStore.FromFile(StorePath);

			// Product.AtlasPilot always keeps the loaded file. Product.Atlas and
			// Product.AtlasPilotLite keep it only when Version is 2 or more. Any other case gets a
			// fresh store from NewStoreForPlatform, so an older file is not used.
			bool useStore = false;
			// always use built-in store on EFB platform
			if (SettingsManager.Product == Product.AtlasPilot)
			{
				useStore = true;
			}
			// on AP (Legacy) use the store if it is a V2 store, other upgrade it
			if ((SettingsManager.Product == Product.Atlas || SettingsManager.Product == Product.AtlasPilotLite) && store.Version >= 2)
			{
				useStore = true;
			}
			if (useStore)
			{
				_store = store;
			}
			else
			{
				_store = PointsOfInterestStore.NewStoreForPlatform();	
			}

			if (SettingsManager.Product == Product.Atlas || SettingsManager.Product == Product.AtlasPilotLite)
			{
				// After loading, POIs of other operations are dropped, and the moving timer starts
				// only if a remaining POI is moving.
				_store3 = PointsOfInterest3Store.FromFile(Store3Path);
				_store3.RemovePoisNotInOperation(SettingsManager.ThunderCloudGroupId);
				StartOrStopMovingPoiTimer();
			}
		}

		// Public for testability
		public void StartOrStopMovingPoiTimer()
		{
			// The timer runs only while at least one version-3 POI is both not deleted and moving.
			if (_store3 != null && _store3.PointsOfInterest.Where(p => !p.Deleted).Any(p => p.IsMoving))
			{
				_movingPoiTimer.Start();
			}
			else
			{
				_movingPoiTimer.Stop();
			}
		}

		private void HandleReachabilityUpdated(object sender, ReachabilityEventArgs e)
		{
			// Any reachability other than NotReachable schedules an upload, so edits made offline
			// are sent once a connection returns.
			if (e.Status != ReachabilityStatus.NotReachable)
			{
				// Just save to server via thundercloud service currently
				PushPointsOfInterestToServer();
			}
		}

		private void HandleSyncronisationComplete(object sender, EventArgs e)
		{
			// whenever a syncronisation with the current operation is completed, refresh the POIs
			RequestSynchronisePois();
		}

		public void SavePointOfInterest([NotNull]PointOfInterest poi)
		{
			// Version-3 items are saved and marked as a local change every time, and the moving
			// timer is re-checked because the item may be moving. Version-2 items are written only
			// when Add reports a change. An upload is scheduled in both cases.
			if (poi is PointOfInterest3)
			{
				poi.ModifiedDate = DateTime.UtcNow;
				_store3.Add(poi as PointOfInterest3);
				_store3.Save(Store3Path);
				_localChangesExist = true;
				StartOrStopMovingPoiTimer();
			}
			else
			{
				lock (_store)
				{
					poi.ModifiedDate = DateTime.UtcNow;
					if (_store.Add(poi))
					{
						_store.Save(StorePath);
					}
				}
			}

			PushPointsOfInterestToServer();
		}

		/// <summary>
		/// Nothing is removed from a store here: the item is flagged, timestamped and the store
		/// saved, so the next upload can carry the deletion. The item is purged only after that
		/// upload succeeds.
		/// </summary>
		public void DeletePointOfInterest([NotNull]PointOfInterest poi)
		{
			poi.Deleted = true;
			poi.ModifiedDate = DateTime.UtcNow;

			if (poi is PointOfInterest3)
			{
				lock (_store3)
				{
					_store3.Save(Store3Path);
					_localChangesExist = true;
				}
			}
			else
			{
				lock (_store)
				{
					_store.Save(StorePath);
				}
			}

			PushPointsOfInterestToServer();
		}

		/// <summary>
		/// _store3 is locked while _store is still held, so the two stores are changed and saved
		/// together before the upload is scheduled.
		/// </summary>
		public void DeleteAllNumberedPointsOfInterest()
		{
			lock (_store)
			{
				_store.DeleteAllNumbered();
				_store.Save(StorePath);

				if (_store3 != null)
				{
					lock (_store3)
					{
						_store3.DeleteAllNumbered();
						_store3.Save(Store3Path);
						_localChangesExist = true;
					}
				}

				PushPointsOfInterestToServer();
			}
		}
		
		/// <summary>
		/// Unlike DeleteAllNumberedPointsOfInterest, the two stores are locked one after the other.
		/// The moving timer is stopped because every version-3 item is now deleted.
		/// </summary>
		public void DeleteAll()
		{
			lock (_store)
			{
				_store.DeleteAll();
				_store.Save(StorePath);
			}
			
			if (_store3 != null)
			{
				lock (_store3)
				{
					_store3.DeleteAll();
					_store3.Save(Store3Path);
					_localChangesExist = true;
					_movingPoiTimer.Stop();
				}
			}
			
			PushPointsOfInterestToServer();
		}
		
		/// <summary>
		/// Except relies on Cordon equality, so a cordon present in both lists produces no message.
		/// Each added cordon is reported first, then each removed one.
		/// </summary>
		public void ReportOnGeofenceChanges(IList<Cordon> oldGeofencedCordons, IList<Cordon> newGeofencedCordons)
		{
			var cordonsAdded = newGeofencedCordons.Except(oldGeofencedCordons).ToList();
			var cordonsRemoved = oldGeofencedCordons.Except(newGeofencedCordons).ToList();
			
			foreach (var cordon in cordonsAdded)
			{
				ReportOnGeofenceChange(cordon, true);
			}
			
			foreach (var cordon in cordonsRemoved)
			{
				ReportOnGeofenceChange(cordon, false);
			}
		}
		
		/// <summary>
		/// Builds and sends a one-line text message, with the radius rounded to a whole number in
		/// the user's short distance unit and the unit name appended with no space. For example,
		/// radius 500 m in metres with the name "North" gives "&lt;alias&gt; has added a geofence
		/// to cordon "North" (500&lt;unit&gt;)". Without a name it gives "... to a 500&lt;unit&gt;
		/// cordon".
		/// </summary>
		public void ReportOnGeofenceChange(Cordon cordon, bool isAdded)
		{
			var sb = new StringBuilder();

			sb.Append(SettingsManager.ThunderCloudAliasOrUsername)
				.Append(" has ")
				.Append(isAdded ? "added" : "removed")
				.Append(" a geofence to ");

			var cordonMetres = new Distance(cordon.Radius, DistanceUnit.Metres);
			string cordonSize = cordonMetres.GetValue(UnitSettings.Current.ShortDistanceUnit).ToString("0");
			string selectedCordonUnitName = VocabularyService.Instance.GetEnumText(UnitSettings.Current.ShortDistanceUnit, true);
			
			if (!string.IsNullOrWhiteSpace(cordon.Name))
			{
				sb.Append("cordon \"")
					.Append(cordon.Name)
					.Append("\" (")
					.Append(cordonSize)
					.Append(selectedCordonUnitName)
					.Append(")");
			}
			else
			{
				sb.Append("a ")
					.Append(cordonSize)
					.Append(selectedCordonUnitName)
					.Append(" cordon");
			}

			MapAnnotationManager.Instance.SendTextMessage(sb.ToString());
		}

		/// <summary>
		/// Called only after a successful upload or a merge, so flagged items are dropped only once
		/// the server has seen them.
		/// </summary>
		private void RemoveDeletedPointsOfInterest()
		{
			_store.RemoveDeletedPointsOfInterest();
			_store.Save(StorePath);
		}
		
		private void RemoveDeletedPointsOfInterest3()
		{
			if (_store3 != null)
			{
				_store3.RemoveDeletedPointsOfInterest();
				_store3.Save(Store3Path);
			}
		}

		/// <summary>
		/// Returns a fresh list copied under the store locks, so callers can iterate it while the
		/// stores change. Version-3 items are included only when a group id above 0 is set, and
		/// only those of that operation. Deleted items are not filtered out.
		/// </summary>
		public IList<PointOfInterest> PointsOfInterest
		{
			get
			{
				var pointsOfInterest = new List<PointOfInterest>();
				lock (_store)
				{
					pointsOfInterest = new List<PointOfInterest>(_store.PointsOfInterest);
				}

				if (_store3 != null && SettingsManager.ThunderCloudGroupId > 0)
				{
					lock (_store3)
					{
						pointsOfInterest.AddRange(new List<PointOfInterest>(_store3.PointsOfInterest.Where(p => p.OperationId == SettingsManager.ThunderCloudGroupId)));
					}
				}

				return pointsOfInterest;
			}
		}

		/// <summary>
		/// Built from PointsOfInterest, so the same operation filter applies, and it also includes
		/// deleted items.
		/// </summary>
		public IList<PointOfInterest3> PointsOfInterest3
		{
			get
			{
				var pointsOfInterest = new List<PointOfInterest3>();
				foreach (var poi in PointsOfInterest)
				{
					if (poi is PointOfInterest3)
					{
						pointsOfInterest.Add(poi as PointOfInterest3);
					}
				}
				return pointsOfInterest;
			}
		}

		/// <summary>
		/// The callback runs over a snapshot, so it may edit the stores without disturbing the
		/// loop.
		/// </summary>
		[NotNull]
		public IList<PointOfInterest> Search([NotNull]Func<PointOfInterest, bool> searchFunction)
		{
			var results = new List<PointOfInterest>();
			var allPointsOfInterest = PointsOfInterest;
			for (int i = 0; i < allPointsOfInterest.Count; i++)
			{
				if (searchFunction(allPointsOfInterest[i]))
				{
					results.Add(allPointsOfInterest[i]);
				}
			}
			return results;
		}

		/// <summary>
		/// Finds the closest POI first and tests the limit only at the end. For example, POIs at
		/// 120 m and 80 m with a 100 m limit return the 80 m one, and a 50 m limit returns null. An
		/// empty list leaves the distance at float.MaxValue, so null is returned. On equal
		/// distances the first POI found is kept.
		/// </summary>
		[CanBeNull]public PointOfInterest GetPointOfInterestNearestToLocation([NotNull]Location location, [NotNull]Distance maxDistance)
		{
			PointOfInterest nearestPoi = null;
			float nearestDistanceMetres = float.MaxValue;
			var allPointsOfInterest = PointsOfInterest;
			for (int i = 0; i < allPointsOfInterest.Count; i++)
			{
				var poi = allPointsOfInterest[i];
				Distance distance = CalculationService.DistanceBetween(poi.Location, location);
				if (nearestPoi == null || distance.Metres < nearestDistanceMetres)
				{
					nearestPoi = poi;
					nearestDistanceMetres = distance.Metres;
				}
			}

			if (nearestDistanceMetres <= maxDistance.Metres)
			{
				return nearestPoi;
			}
			return null;
		}

		/// <summary>
		/// Colours match when every channel is within 0.01. For example, matching non-deleted items
		/// numbered 1, 2 and 5 give 6, and no match gives 1, so numbers are never reused below the
		/// current maximum.
		/// </summary>
		public int GetNextAvailableNumberedPointOfInterestNumber(float red, float green, float blue, float alpha)
		{
			int number = 0;
			foreach (var poi in PointsOfInterest3.Where(p => !p.Deleted && p.TypeId == 9))
			{
				if (FastMaths.Abs(poi.RedF - red) < 0.01f && FastMaths.Abs(poi.GreenF - green) < 0.01f && FastMaths.Abs(poi.BlueF - blue) < 0.01f && FastMaths.Abs(poi.AlphaF - alpha) < 0.01f)
				{
					if (poi.Number > number)
					{
						number = poi.Number;
					}
				}
			}

			return number + 1;
		}

		/// <summary>
		/// Uses the same TypeId and colour tolerance as
		/// GetNextAvailableNumberedPointOfInterestNumber.
		/// </summary>
		public bool HasPointOfInterestWithNumber(float red, float green, float blue, float alpha, int number)
		{
			foreach (var poi in PointsOfInterest3.Where(p => !p.Deleted && p.TypeId == 9))
			{
				if (FastMaths.Abs(poi.RedF - red) < 0.01f && FastMaths.Abs(poi.GreenF - green) < 0.01f && FastMaths.Abs(poi.BlueF - blue) < 0.01f && FastMaths.Abs(poi.AlphaF - alpha) < 0.01f)
				{
					if (poi.Number == number)
					{
						return true;
					}
				}
			}

			return false;
		}
		
		/// <summary>
		/// Runs only when a connection is available under the SyncOn3g setting and SyncPois is on;
		/// otherwise SynchronisePoisIncomplete is raised.
		/// </summary>
		private void SynchronisePois()
		{
			if (Reachability2.Instance.IsInternetAvailable(SettingsManager.SyncOn3g) && SettingsManager.SyncPois)
			{
				Console.WriteLine("PointOfInterestManager:SynchronisePois");
				if (SettingsManager.Product == Product.Atlas || SettingsManager.Product == Product.AtlasPilotLite)
				{
					_thunderCloudService.GetSharedPointsOfInterestXmlAsync3(SettingsManager.ThunderCloudGroupId, xml =>
					{
						try
						{
							// An empty response does nothing, and in that case neither completion
							// callback is raised.
							if (!string.IsNullOrEmpty(xml))
							{
								var poiStore3 = XmlSerialisationSupport.DeserialiseFromString<PointsOfInterest3Store>(xml, true);
								if (!string.IsNullOrEmpty(poiStore3.Error))
								{
									Logging.Instance.LogError("Error downloading POIs: " + poiStore3.Error);
								}
								else
								{
									// An empty download does not delete local items. Instead, a
									// non-empty local store is marked as updated so it is uploaded
									// again.
									bool storeUpdated = false;
									lock (_store3)
									{
										if (poiStore3 != null && poiStore3.PointsOfInterest != null && poiStore3.PointsOfInterest.Count > 0)
										{
											Console.WriteLine("Merging with downloaded POI store3");
											foreach (var poi in poiStore3.PointsOfInterest)
											{
												storeUpdated |= UpdatePoi3Store(poi);
											}
										}
										else
										{
											Console.WriteLine("Nothing to merge3");
											if (_store3.PointsOfInterest.Count > 0)
											{
												storeUpdated = true;
											}
										}
										
										// Filtering runs after the merge, because downloaded items
										// may carry another operation's id.
										if (_store3.RemovePoisNotInOperation(SettingsManager.ThunderCloudGroupId))
										{
											_store3.Save(Store3Path);
										}
									}
									
									if (storeUpdated)
									{
										Console.WriteLine("Store3 has been updated- reuploading");
										_store3.Save(Store3Path);
										PushPointsOfInterestToServer();
									}
									
									// The moving timer is re-checked here because the merge may
									// have added or stopped moving POIs.
									if (SynchronisePoisComplete != null)
									{
										Console.WriteLine("### Synced v3 POIs");
										SynchronisePoisComplete();
										StartOrStopMovingPoiTimer();
									}
									
									// Geofences are rebuilt after every successful version-3
									// merge, whether or not anything changed.
									CheckUpdateCordonGeofences();
								}
							}
						}
						catch (Exception ex)
						{
							Logging.Instance.LogError("Failed to synchronise POI3s", ex.Message);
						}
					});
				}
				else if (SettingsManager.Product == Product.AtlasPilot)
				{
					// Version-2 items arrive as service items and are converted before merging.
					// Flagged deletions are purged after a non-empty merge.
					_thunderCloudService.GetUserPointsOfInterestXmlAsync2(response =>
					{
						if ((!string.IsNullOrEmpty(response.Error)))
						{
							Logging.Instance.LogError("PointOfInterestManager:SynchronisePois() - error reading local POIs: " + response.Error);
						}
						else
						{
							bool storeUpdated = false;
							if (response.PoiStore.PointsOfInterest.Count > 0)
							{
								lock (_store)
								{
									foreach (var poi in response.PoiStore.PointsOfInterest)
									{
										var newPointOfInterest = PoiFromPoiItem(poi);
										storeUpdated |= UpdatePoiStore(newPointOfInterest);
									}
								}
								RemoveDeletedPointsOfInterest();
							}
							else if (_store.PointsOfInterest.Count > 0)
							{
								storeUpdated = true;
							}

							if (storeUpdated)
							{
								PushPointsOfInterestToServer();
							}
						}
					});
				}
			}
			else if(SynchronisePoisIncomplete != null)
			{
				Console.WriteLine("### SynchronisePoisIncomplete - no internet");
				SynchronisePoisIncomplete();
			}
		}

		/// <summary>
		/// Matches with Equals and takes the remote copy only when it is more than 10 ms newer. For
		/// example, 12 ms newer copies the remote values; 5 ms newer keeps the local values and
		/// only fills a missing Id. An unknown remote item is added only if it is not deleted.
		/// </summary>
		private bool UpdatePoiStore(PointOfInterest poiNew)
		{
			bool poiExists = false;
			bool updated = false;
			for (int j = 0; j < _store.PointsOfInterest.Count; j++)
			{
				var poiOld = _store.PointsOfInterest[j];
				if (poiOld.Equals(poiNew))
				{
					if ((poiNew.ModifiedDate - poiOld.ModifiedDate).TotalMilliseconds > 10d)
					{
						Console.WriteLine("poiNew is more recent than poi by {0}ms", (poiNew.ModifiedDate - poiOld.ModifiedDate).TotalMilliseconds);
						_store.PointsOfInterest[j].CopyValuesFrom(poiNew);
						updated = true;
					}
					else if (string.IsNullOrEmpty(poiOld.Id))
					{
						_store.PointsOfInterest[j].Id = poiNew.Id;
					}
					
					poiExists = true;
					break;
				}
			}

			if (!poiExists && !poiNew.Deleted)
			{
				_store.PointsOfInterest.Add(poiNew);
				updated = true;
			}
			
			return updated;
		}

		/// <summary>
		/// Field-by-field copy from the service item type to a version-2 POI; PoiType is cast
		/// straight to PointOfInterestType.
		/// </summary>
		private static PointOfInterest PoiFromPoiItem(PointOfInterestItem item)
		{
			return new PointOfInterest
			{
				Altitude = item.Altitude,
				Latitude = item.Latitude,
				Longitude = item.Longitude,
				ModifiedDate = item.ModifiedDate,
				Title = item.Title,
				Type = (PointOfInterestType)item.PoiType,
				ColourData = item.ColourData,
				Deleted = item.Deleted,
				Id = item.Id
			};
		}

		/// <summary>
		/// Any strictly newer remote copy wins, with no tolerance. Otherwise, at most one fix is
		/// applied: a missing Id is filled, or a local OperationId of 0 adopts the current group id
		/// when the remote copy carries it. An unknown remote item is added only if it is not
		/// deleted.
		/// </summary>
		private bool UpdatePoi3Store(PointOfInterest3 poiNew)
		{
			bool poiExists = false;
			bool updated = false;
			for (int j = 0; j < _store3.PointsOfInterest.Count; j++)
			{
				var poiOld = _store3.PointsOfInterest[j];
				if (poiOld.Equals(poiNew))
				{
					if (poiNew.ModifiedDate > poiOld.ModifiedDate)
					{
						_store3.PointsOfInterest[j].CopyValuesFrom(poiNew);
						updated = true;
					}
					else if (string.IsNullOrEmpty(poiOld.Id))
					{
						_store3.PointsOfInterest[j].Id = poiNew.Id;
					}
					else if (_store3.PointsOfInterest[j].OperationId == 0 && poiNew.OperationId == SettingsManager.ThunderCloudGroupId)
					{
						_store3.PointsOfInterest[j].OperationId = poiNew.OperationId;
					}
					
					poiExists = true;
					break;
				}
			}

			if (poiExists == false && !poiNew.Deleted)
			{
				_store3.PointsOfInterest.Add(poiNew);
				updated = true;
			}
			
			return updated;
		}

		/// <summary>
		/// Does not upload directly; only resets the upload timer, so OnUploadTimerElapsed runs
		/// later.
		/// </summary>
		private void PushPointsOfInterestToServer()
		{
			Console.WriteLine("POI Upload Timer Reset");
			_oneShotUploadTimer.Reset();
		}

		/// <summary>
		/// Only resets the sync timer; the download happens when it elapses.
		/// </summary>
		public void RequestSynchronisePois()
		{
			Console.WriteLine("POI Sync Timer Reset");
			_oneShotSyncTimer.Reset();
		}

		/// <summary>
		/// Geofences are checked after every upload attempt, because local edits may have moved or
		/// resized cordons.
		/// </summary>
		private void OnUploadTimerElapsed()
		{
			Console.WriteLine("POI Upload Timer Elapsed");
			UploadPOIs();
			CheckUpdateCordonGeofences();
		}

		private void OnSyncTimerElapsed()
		{
			Console.WriteLine("POI Sync Timer Elapsed");
			SynchronisePois();
		}

		/// <summary>
		/// The version-3 upload needs a group id above 0 and pending local changes; if either is
		/// missing, nothing is sent and no event is raised. The version-2 upload has no such check.
		/// </summary>
		private void UploadPOIs()
		{
			if (Reachability2.Instance.IsInternetAvailable(SettingsManager.SyncOn3g) && SettingsManager.SyncPois)
			{
				Console.WriteLine("PointOfInterestManager:UploadPOIs");
				//Upload File to ThunderCloudServices
				//This is done asynchronously
				if (SettingsManager.Product == Product.Atlas || SettingsManager.Product == Product.AtlasPilotLite)
				{
					if (SettingsManager.ThunderCloudGroupId > 0)
					{
						if (_localChangesExist)
						{
							Console.WriteLine("Local POI changes exist - uploading to server");
							// The whole version-3 store is serialised and sent, including flagged
							// deletions, so the server learns of them.
							_thunderCloudService.SharePointsOfInterestXmlAsync3(SettingsManager.ThunderCloudGroupId, XmlSerialisationSupport.SerialiseToString(_store3), response =>
							{
								if (!string.IsNullOrEmpty(response.Error))
								{
									Logging.Instance.LogError("PointOfInterestManager:UploadPois() - error reading local POI3s: " + response.Error);
								}
								else
								{
									// only remove the deleted POI as we need to make sure that we REALLY DID upload before we get rid of them.
									RemoveDeletedPointsOfInterest3();
									// Cleared only in the success branch, so a failed upload is
									// retried on the next scheduled upload.
									_localChangesExist = false;
								}
								Console.WriteLine("UploadPOIs - Raising SendToServerComplete (v3)");
								if (SendToServerComplete != null)
								{
									SendToServerComplete(this, EventArgs.Empty);
								}
							});
						}
						else
						{
							Console.WriteLine("No POI changes to upload - aborting");
						}
					}
				}
				else if (SettingsManager.Product == Product.AtlasPilot)
				{
					_thunderCloudService.UploadUserPointsOfInterestXmlAsync2(XmlSerialisationSupport.SerialiseToString(_store), response =>
					{
						if (!string.IsNullOrEmpty(response.Error))
						{
							Logging.Instance.LogError("PointOfInterestManager:UploadPois() - error uploading POIs: " + response.Error);
						}
						else
						{
							// Deleted POIs are purged only once the upload has carried their deletion.
							RemoveDeletedPointsOfInterest();
						}
						if (SendToServerComplete != null)
						{
							SendToServerComplete(this, EventArgs.Empty);
						}
					});
				}
			}
			else if(ServerUnavailable != null)
			{
				// we are certainly NOT uploading now.
				ServerUnavailable(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The filename has no extension; .xml and .xml3 are added here. A store with no items
		/// writes no file.
		/// </summary>
		public void SaveAs(string filename)
		{
			string fullV2Path = Path.Combine(StoreFolder, filename + ".xml");
			string fullV3Path = Path.Combine(StoreFolder, filename + ".xml3");
			if (_store.PointsOfInterest.Count > 0)
			{
				_store.SaveAs(fullV2Path);
			}
			if (_store3 != null && _store3.PointsOfInterest.Count > 0)
			{
				_store3.SaveAs(fullV3Path);
			}
		}
		
		/// <summary>
		/// The extension, compared case-insensitively, picks the store: "Trip.XML" loads into the
		/// version-2 store, and anything else loads into the version-3 store if it exists.
		/// DeleteAll runs first, so every existing item is flagged and saved before the load. With
		/// fromExternalStore, filename is used as a full path.
		/// </summary>
		public void Load(string filename, bool fromExternalStore = false)
		{
			string path = fromExternalStore ? filename : Path.Combine(StoreFolder, filename);
			DeleteAll();
			if (String.Compare(Path.GetExtension(filename), ".xml", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				_store.Load(path);
			}
			else if (_store3 != null)
			{
				_store3.Load(path);
				_localChangesExist = true;
			}
			PushPointsOfInterestToServer();
		}

		/// <summary>
		/// Returns full paths, as Directory.GetFiles does; a missing folder gives an empty list.
		/// </summary>
		public IList<string> GetSavedFiles()
		{
			// Only list V3 POIs, as that's all anyone will want these days
			if (Directory.Exists(StoreFolder))
			{
				return new List<string>(Directory.GetFiles(StoreFolder, "*.xml3"));
			}
			return new List<string>();
		}
		
		public IList<string> GetSavedLegacyFiles()
		{
			if (Directory.Exists(StoreFolder))
			{
				return new List<string>(Directory.GetFiles(StoreFolder, "*.xml"));
			}

			return new List<string>();
		}

		/// <summary>
		/// A file that does not exist is silently ignored.
		/// </summary>
		public void RemoveFile(string file)
		{
			string path = Path.Combine(StoreFolder, file);
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Each position is recomputed from StartLocation, Bearing and Speed over the time since
		/// StartTime, not stepped from the last tick. For example, 10 m/s after 60 s puts the POI
		/// 600 m along its bearing. StartTime is converted to local time to match DateTime.Now.
		/// </summary>
		private void OnMovingPoiUpdateTimerElapsed()
		{
			if (_store3 != null)
			{
				lock (_store3)
				{
					foreach (var poi in _store3.PointsOfInterest.Where(p => !p.Deleted && p.IsMoving))
					{
						var timeElapsedSeconds = (float) (DateTime.Now - poi.StartTime.ToLocalTime()).TotalSeconds;
						var distanceMoved = Distance.FromMeters(poi.Speed.MetresPerSecond * timeElapsedSeconds);
						var newLocation = CalculationService.PointAtBearingFrom(poi.StartLocation, poi.Bearing, distanceMoved); 
						poi.Latitude = newLocation.Latitude;
						poi.Longitude = newLocation.Longitude;
					}
				}
			}

			if (MovingPointsOfInterestUpdated != null)
			{
				MovingPointsOfInterestUpdated(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Only the file name is compared, ignoring case, so "/any/dir/PointsOfInterest.XML"
		/// returns true.
		/// </summary>
		public bool IsSystemFile(string filename)
		{
			string fileOnly = Path.GetFileName(filename).ToLower();
			return _systemFiles.Contains(fileOnly);
		}
		
		/// <summary>
		/// Sums, for each geofenced cordon with a positive radius, the truncated radius plus
		/// latitude and longitude scaled by 100000. For example, radius 500.7 at 51.5, -0.12 adds
		/// 500 + 5150000 - 12000 = 5138500. UpdateCordonGeofences runs only when the sum differs
		/// from the last one.
		/// </summary>
		private void CheckUpdateCordonGeofences()
		{
			var pois = PointsOfInterest3;
			var usablePoiCordons = new List<Tuple<PointOfInterest3, Cordon>>();

			long cordonsHash = 0;
			
			foreach (var poi in pois)
			{
				var cordons = poi.GetCordons();
				if (cordons.Count != 0)
				{
					foreach (var cordon in cordons)
					{
						if (cordon.UseAsGeofence && cordon.Radius > 0f)
						{
							cordonsHash += (int) cordon.Radius + (int) (poi.Latitude * 100000d) + (int) (poi.Longitude * 100000d);
							usablePoiCordons.Add(new Tuple<PointOfInterest3, Cordon>(poi, cordon));
						}
					}
				}
			}

			if (cordonsHash != _cordonsHash)
			{
				_cordonsHash = cordonsHash;
				UpdateCordonGeofences(usablePoiCordons);
			}
		}

		/// <summary>
		/// Cached geofences are reused by key, new ones are created and cached, and keys not seen
		/// in this pass are evicted. The full list is then handed to GeofenceManager.
		/// </summary>
		private void UpdateCordonGeofences(List<Tuple<PointOfInterest3, Cordon>> usablePoiCordons)
		{
			var geofences = new List<Geofence>();
			var usedHashes = new HashSet<string>();

			foreach (var tuple in usablePoiCordons)
			{
				var poi = tuple.Item1;
				var cordon = tuple.Item2;
				
				// The key is built from values formatted with the current culture, and it changes
				// whenever position, name or radius changes.
				string hash = string.Format("{0}{1}{2}{3}", poi.Latitude, poi.Longitude, cordon.Name, cordon.Radius);

				if (!_cordonGeofenceCache.TryGetValue(hash, out var geofence))
				{
					geofence = CreateGeofenceForCordon(poi, cordon);
					_cordonGeofenceCache.Add(hash, geofence);
				}
				geofences.Add(geofence);
				usedHashes.Add(hash);
			}

			// remove unused geofences
			var keysToRemove = new List<string>();
			foreach (var kvp in _cordonGeofenceCache)
			{
				if (!usedHashes.Contains(kvp.Key))
				{
					keysToRemove.Add(kvp.Key);
				}
			}
			foreach (string key in keysToRemove)
			{
				_cordonGeofenceCache.Remove(key);
			}

			GeofenceManager.Shared.RefreshPoiCordons(geofences);
		}
		
		/// <summary>
		/// The geofence alerts with audio and a message on both entry and exit. To get the radius
		/// in chart pixels, it projects a point the cordon radius due east of the POI and takes the
		/// x-difference. The circle is then turned into a 32-point polygon, and each vertex is
		/// mapped back to latitude and longitude.
		/// </summary>
		Geofence CreateGeofenceForCordon(PointOfInterest3 poi, Cordon cordon)
		{
			var geofence = new Geofence
			{
				ActionOnTriggering = GeofenceAction.AudioAlert | GeofenceAction.MessageAlert,
				Trigger = GeofenceTrigger.Entering | GeofenceTrigger.Exiting,
				Title = null,
				DisplayTitle = "'" + cordon.Name + "'",
				DisplayText = "From POI: '" + poi.Title + "'"
			};

			var chartManager = ChartManager.Instance;
			var poiPixel = chartManager.LatitudeLongitudeToPixelF(poi.Latitude, poi.Longitude, true);
			var cordonMetres = new Distance(cordon.Radius, DistanceUnit.Metres);
			const float bearingEast = 90f;

			var eastPoint = CalculationService.PointAtBearingFrom(poi.Location, new Bearing(bearingEast), cordonMetres);
			var eastPixel = chartManager.LatitudeLongitudeToPixelF(eastPoint.Latitude, eastPoint.Longitude, true);
			var initialLocPixel = chartManager.LatitudeLongitudeToPixelF(poi.Location.Latitude, poi.Location.Longitude, true);

			var pointCircle = new Circle(poiPixel, eastPixel.X - initialLocPixel.X);
			geofence.ClearPoints();

			foreach (var pixelPoint in pointCircle.ToPolygon(32).Points)
			{
				CGPoint pixelCgPoint = (CGPoint)pixelPoint;
				Location latLon = chartManager.PixelToLatitudeLongitude((float)pixelCgPoint.X, (float)pixelCgPoint.Y);
				geofence.AddPoint(latLon);
			}

			return geofence;
		}
	}
}
