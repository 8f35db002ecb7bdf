/*
 * Searches the placemarks of every searchable loaded KML file for the search text and returns
 * point placemarks within range, each tagged with a KmlSearchableItem that remembers its file and
 * placemark. That tag lets a result's position be read again later through GetCurrent, which
 * follows a placemark in an auto-refreshing file to its latest point.
 */
using System.Collections.Generic;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.KML;
using KMLib.Feature;

namespace Garvelin.RoutePlan.Search {
	public class KmlSearchableItem {
		public KmlFile File { get; private set; }
		public Placemark Placemark { get; private set; }

		public KmlSearchableItem(KmlFile file, Placemark placemark) {
			this.File = file;
			this.Placemark = placemark;
		}

		/// <summary>
		/// For an auto-refreshing file the placemark is looked up again by name in the file
		/// KmlManager.Instance holds for the same path, and the first match with a point wins;
		/// otherwise the stored placemark's own point is used. Null when no point can be found.
		/// </summary>
		public Location GetCurrent() {
			Location location = null;
			if(File != null && File.AutoRefresh) {
				string name = Placemark.name;
				var path = File.Path;
				if(path != null && name != null) {
					IList<Placemark> placemarks = KmlManager.Instance.GetKmlByPath(path).SearchPlacemarks(name);
					if (placemarks.Count > 0 && placemarks[0].Point != null) {
						Placemark placemark = placemarks[0];
						location = new Location(placemark.Point.Latitude, placemark.Point.Longitude, 0f);
					}
				}
			} else {
				if(Placemark != null && Placemark.Point != null) {
					location = new Location(Placemark.Point.Latitude, Placemark.Point.Longitude, 0f);
				}
			}
			return location;
		}
	}

	public class KmlSearcher : ISearcher {
		#region ISearcher Members

		readonly KmlManager _kmlManager;

		public KmlSearcher(KmlManager kmlManager) {
			_kmlManager = kmlManager;
		}

		public IList<SearchResult> Search(string searchStr, Location currentLocation, Distance maximumSearchRadius) {
			List<KmlSearchableItem> foundItems = new List<KmlSearchableItem>();
			// Works on a snapshot of the file list; files not marked searchable and placemarks
			// without a point are skipped.
			foreach(KmlFile file in _kmlManager.KmlFilesSnapshot) {
				if(file.IsSearchable) {
					IList<Placemark> placemarks = file.SearchPlacemarks(searchStr);
					foreach(Placemark placemark in placemarks) {
						if(placemark.Point != null) {
                            if (CalculationService.DistanceBetween(new Location(placemark.Point.Latitude, placemark.Point.Longitude, 0f), currentLocation).Metres <= maximumSearchRadius.Metres) {
								foundItems.Add(new KmlSearchableItem(file, placemark));
							}
						}
					}
				}
			}
			// Null when nothing matched in range; results keep file order, not distance order.
			if(foundItems.Count > 0) {
				return foundItems.Convert(ksi => new SearchResult(ksi.Placemark.name, new Location(ksi.Placemark.Point.Latitude, ksi.Placemark.Point.Longitude, 0f), ksi));
			} else {
				return null;
			}
		}

		public SearchableItem SearchableItemType {
			get { return SearchableItem.Kml; }
		}

		#endregion
	}
}
