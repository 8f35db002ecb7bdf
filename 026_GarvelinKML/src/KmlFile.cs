/*
 * Loads one KML document into memory, parsed by KMLib after its root tag is rewritten, and
 * flattens its features into lists of placemarks, ground overlays and network links. It also keeps
 * a table of styles keyed by "#"-prefixed id and a table of icons keyed by URL. Setting Path
 * derives behaviour flags from markers in the file name and ties the enabled state to the settings
 * manager. Read walks the parsed root once and then drops it, and ReloadKml swaps in a new root
 * and reads it again under a lock. Icons and linked KML are fetched on background dispatch, so
 * writes to the icon table take a lock. The loaded data is used for name search, an obstacle query
 * against an area around or ahead of the current position, and a bounding box merged across nested
 * files.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using KMLib;
using KMLib.Abstract;
using KMLib.Feature;
using System.IO;
using System.Text.RegularExpressions;
using Garvelin.Components.Network;
using Garvelin.Components.Common;
using Garvelin.Common;
using Garvelin.Threading;
using UIKit;
using Garvelin.Core;
using Core.Geometry;
using Point = System.Drawing.PointF;
using Region = Garvelin.Components.Common.Region;

namespace Garvelin.KML
{
	/// <summary>
	/// One instance per KML document. It is either loaded from disk by FromPath or created for
	/// fetched style content with a parent. A child registers itself in its parent's Children, so
	/// the root checks and BoundingBox can walk the tree.
	/// </summary>
	public class KmlFile
	{
		/// <summary>
		/// Settings category that stores each file's enabled flag, keyed by the file name without
		/// its extension.
		/// </summary>
		public const string KML_DISABLE_CATEGORY = "KML";

		public readonly KmlManager kmlManager;
		private KMLRoot _kmlRoot;
		/// <summary>
		/// Keys are normalised to begin with "#", except the DEFAULT_STYLE_ICON key, which is
		/// stored as is.
		/// </summary>
		private readonly IDictionary<string, Style> _styles; // maps id to style
		private readonly IDictionary<string, StyleMap> _styleMaps;
		/// <summary>
		/// Holds web URLs whose download has started, so DownloadIcon does not queue the same URL
		/// twice.
		/// </summary>
		private readonly SortedSet<string> _iconDownloads;
		/// <summary>
		/// This field is not readonly because ReadFeature points a fetched style file's table at
		/// its parent's table, so both share one dictionary.
		/// </summary>
		private IDictionary<string, UIImage> _icons; // maps url to image
		public bool AutoRefresh { get; private set; }
		private readonly IList<Placemark> _placemarks;
		private readonly IList<GroundOverlay> _groundOverlays;
		private readonly IList<NetworkLink> _networkLinks;
		private readonly IList<ScreenOverlay> _screenOverlays;

		public event EventHandler NetworkDataDownloaded;

		/// <summary>
		/// Holds style documents already fetched, keyed by their https-normalised URL, so each
		/// remote style document is requested once per file.
		/// </summary>
		private readonly SortedSet<string> _downloadedStyleUrls;

		private readonly IObbetixWebClient _webClient;

		#region Properties
		public string Id { get; internal set; }
		private string _path;
		/// <summary>
		/// The setter has side effects. For example, "Sites.warn.kml" turns on ObstacleWarnings.
		/// "A.alwaysloaded.nosearch.kml" clears IsSearchable, sets DisableUnloading, and takes
		/// renderability from the saved setting.
		/// </summary>
		public string Path
		{
			get { return _path; }
			internal set
			{
				_path = value;

				// The shared image cache directory is created on first use.
				string cachePath = KmlManager.KmlImageCachePath;

				if (!Directory.Exists(cachePath))
				{
					Directory.CreateDirectory(cachePath);
				}

				// Example: the path ".../Sites.kml" gives the prefix "<cache>/Sites.kml", so an
				// overlay image "map.jpg" is cached as "<cache>/Sites.kml_map.png".
				ImageCachePathPrefix = System.IO.Path.Combine(cachePath, System.IO.Path.GetFileName(_path));

				if (value.ToLower().EndsWith(".warn.kml") || value.ToLower().EndsWith(".warn.kmz"))
				{
					ObstacleWarnings = true;
				}
				if (value.ToLower().Contains(".norender."))
				{
					IsRenderable = false;
				}
				if (value.ToLower().Contains(".nosearch."))
				{
					IsSearchable = false;
				}
				// DisableUnloading is set before IsDisabled, so the setter forces false and writes
				// nothing to settings. The hidden check below runs afterwards and sets renderable
				// to true even for always-loaded files.
				if (ShouldAlwayBeLoaded(value))
				{
					DisableUnloading = true;
					IsDisabled = false;
					IsRenderable = Core.SettingsManager.IsEnabled(KML_DISABLE_CATEGORY, System.IO.Path.GetFileNameWithoutExtension(value));
				}

				if (ShouldBeHiddenFromLayersToggle(value))
				{
					IsDisabled = false;
					IsRenderable = true;
				}
			}
		}
		public KmlFile ParentKmlFile { get; private set; }
		public IList<KmlFile> Children { get; private set; }

		private bool _isDisabled;
		public bool IsDisabled
		{
			get { return _isDisabled; }
			set
			{
				// A file that cannot be unloaded stays enabled whatever is assigned, and nothing
				// is saved.
				if (DisableUnloading)
				{
					_isDisabled = false;
					return;
				}

				// An unchanged value returns early, which avoids a settings write.
				if (_isDisabled == value)
					return;
				_isDisabled = value;

				if (!string.IsNullOrEmpty(Path))
				{
					// Settings store the inverse flag, enabled = not disabled, keyed like FromPath
					// reads it.
					Core.SettingsManager.SetEnabled(KML_DISABLE_CATEGORY, System.IO.Path.GetFileNameWithoutExtension(Path), !value);
				}
			}
		}

		public bool IsRenderable { get; internal set; }
		public bool IsSearchable { get; private set; }
		public bool DisableUnloading { get; private set; }
		public IList<Placemark> Placemarks { get { return _placemarks; } }
		public IList<GroundOverlay> GroundOverlays { get { return _groundOverlays; } }
		public ICollection<Style> Styles { get { return _styles.Values; } }
		public IList<ScreenOverlay> ScreenOverlays { get { return _screenOverlays; } }
		public bool ObstacleWarnings { get; private set; }
		public int ImageCount
		{
			get { return _icons.Count; }
		}
		#endregion

		/// <summary>
		/// Returns null, after logging, when the file cannot be read or parsed. The object
		/// initializer runs the Path setter after the constructor. The saved setting then decides
		/// IsDisabled, unless DisableUnloading makes the setter ignore it. Features are not read
		/// here; Read must be called separately.
		/// </summary>
		internal static KmlFile FromPath(string path, KmlManager kmlManager)
		{
			KmlFile output = null;
			try
			{
				output= new KmlFile(File.ReadAllText(path), kmlManager, null) {Path = path};
				output.IsDisabled = !Core.SettingsManager.IsEnabled(KML_DISABLE_CATEGORY, System.IO.Path.GetFileNameWithoutExtension(path));
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError($"Failed to open Kml file {path}", ex);
			}
			return output;
		}

		readonly IKmlDownloader _kmlDownloader;

		/// <summary>
		/// The KML is parsed immediately, and a parse exception propagates to the caller. FromPath
		/// catches it; ReadFeature's style fetch logs it.
		/// </summary>
		internal KmlFile(string kml, KmlManager kmlManager, KmlFile parent)
		{
			_webClient = UIContext.Actx.GetService<IObbetixWebClient>(false);
			_kmlDownloader = UIContext.Actx.GetService<IKmlDownloader>(false);
			this.IsRenderable = true;
			this.IsSearchable = true;

			this.kmlManager = kmlManager;
			ParentKmlFile = parent;
			if (parent != null)
			{
				// Registration in the parent happens before this file's own Children list exists,
				// which is fine because only the parent's list is touched.
				parent.Children.Add(this);
			}

			Children = new List<KmlFile>();

			_styles = new Dictionary<string, Style>();
			_styleMaps = new Dictionary<string, StyleMap>();
			_downloadedStyleUrls = new SortedSet<string>();
			_icons = new Dictionary<string, UIImage>();
			_iconDownloads = new SortedSet<string>();

			_kmlRoot = KMLRoot.FromXml(FixInvalidXml(kml));
			_placemarks = new List<Placemark>();
			_groundOverlays = new List<GroundOverlay>();
			_networkLinks = new List<NetworkLink>();
			_screenOverlays = new List<ScreenOverlay>();

			// Every file's icon table starts with the shared default image under
			// DEFAULT_STYLE_ICON. AddIcon keeps the first value, so this entry is not replaced
			// later.
			AddIcon(DEFAULT_STYLE_ICON, DefaultStyleIcon);
		}

		/// <summary>
		/// Shared by all files. If it is unassigned when a file is constructed, that file's default
		/// icon entry holds null.
		/// </summary>
		internal static UIImage DefaultStyleIcon;

		/// <summary>
		/// Key for the fallback entries in both the style and icon tables. It is exempt from "#"
		/// prefixing.
		/// </summary>
		internal const string DEFAULT_STYLE_ICON = "__DEFAULT";

		public static bool ShouldAlwayBeLoaded(string path)
		{
			// The marker is matched case-insensitively anywhere in the path. The "ALS" prefix is
			// case-sensitive and checked on the file name only, for example "ALSRoutes.kml".
			return path.ToLower().Contains(".alwaysloaded.") || System.IO.Path.GetFileName(path).StartsWith("ALS");
		}

		public static bool ShouldBeHiddenFromLayersToggle(string path)
		{
			return path.ToLower().Contains(".hidden.");
		}

		private string ImageCachePathPrefix
		{
			get { return _imageCachePathPrefix; }
			set { _imageCachePathPrefix = value; }
		}

		private string GenerateCachePathForFileName(string filename)
		{
			// The cached file always has a .png extension because cached overlay images are saved
			// with SaveAsPNG.
			return $"{ImageCachePathPrefix}_{System.IO.Path.GetFileNameWithoutExtension(filename)}.png";
		}

		/// <summary>
		/// Check whether root level KmlFile is disabled.
		/// </summary>
		/// <returns>true if root KmlFile is disabled.</returns>
		public bool IsRootDisabled()
		{
			// Follows ParentKmlFile links up to the top-level file, which is the one whose flags
			// the user controls.
			KmlFile kmlFile = this;
			while (kmlFile.ParentKmlFile != null)
			{
				kmlFile = kmlFile.ParentKmlFile;
			}
			return kmlFile.IsDisabled;
		}

		/// <summary>
		/// Check whether root level KmlFile is rendered.
		/// </summary>
		/// <returns>true if root KmlFile is rendered.</returns>
		public bool IsRootRenderable()
		{
			KmlFile kmlFile = this;
			while (kmlFile.ParentKmlFile != null)
			{
				kmlFile = kmlFile.ParentKmlFile;
			}
			return kmlFile.IsRenderable;
		}

		/// <summary>
		/// Same walk as above. The root can be unloaded unless its path marked it always loaded.
		/// </summary>
		public bool CanRootBeUnloaded()
		{
			KmlFile kmlFile = this;
			while (kmlFile.ParentKmlFile != null)
			{
				kmlFile = kmlFile.ParentKmlFile;
			}
			return !kmlFile.DisableUnloading;
		}


		/// <summary>
		/// Fix KML tags so that we can parse with KMLib library.
		/// </summary>
		/// <param name="xml"></param>
		/// <returns></returns>
		private string FixInvalidXml(string xml)
		{
			var output = xml;
			if (output.StartsWith("<html xmlns='http://www.w3.org/1999/xhtml'>"))
			{
				// replace <html> with xmlns fields to ensure <kml> is recognized
				output = output.Replace("<html xmlns='http://www.w3.org/1999/xhtml'>", "<kml xmlns:gx=\"http://www.google.com/kml/ext/2.2\" xmlns:kml=\"http://www.opengis.net/kml/2.2\" xmlns:atom=\"http://www.w3.org/2005/Atom\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n");
			}

			// clean up xmlns fields to ensure <kml> tag is recognized
			var regex = new Regex("<kml\\s+xmlns.+?>", RegexOptions.IgnoreCase);
			return regex.Replace(output, "<kml xmlns:gx=\"http://www.google.com/kml/ext/2.2\" xmlns:kml=\"http://www.opengis.net/kml/2.2\" xmlns:atom=\"http://www.w3.org/2005/Atom\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n");
		}

		/// <summary>
		/// Processes the parsed root once and clears it afterwards, so a second call does nothing
		/// until ReloadKml supplies a new root. An exception is logged, and the lists keep whatever
		/// was added before the failure.
		/// </summary>
		public void Read(bool initializing = false)
		{
			try
			{
				KMLRoot root = _kmlRoot;
                if (root == null)
                {
                    return;
                }

				if (root.Feature != null)
				{
					// A root-level feature outside any Document is read first, before the
					// document's styles are registered.
					ReadFeature(root.Feature, initializing);
				}

				if (root.UsesDocument && root.Document != null)
				{
					// Only documents give the file an Id; a file without a Document keeps its
					// previous Id.
					Id = root.Document.DocumentId;

					if (root.Document.Styles != null)
					{
						foreach (Style s in root.Document.Styles)
						{
							ReadStyle(s);
						}
						// Style maps are processed after the styles and only when the document has
						// styles, so a map's "normal" reference can resolve to a style already
						// registered.
						ProcessStyleMaps(root.Document.StyleMaps);
					}

					if (root.Document.List != null)
					{
						foreach (AFeature feat in root.Document.List)
						{
							// A feature without its own Region inherits the document's region, as
							// folders do in ReadFeature.
							if (feat.Region == null && root.Document.Region != null)
							{
								feat.Region = root.Document.Region;
							}
							ReadFeature(feat, initializing);
						}
					}
				}
				
				// The root is cleared only if it is still the one this call read, so a root
				// assigned meanwhile is kept.
				if (_kmlRoot == root)
				{
					_kmlRoot = null;
				}
			}
			catch (Exception e)
			{
				Logging.Instance.LogError("Error: Failed to read KML ", Garvelin.IO.FileHelper.ShortPath(Path));
				Logging.Instance.LogError("Error is", e.Message);
			}
		}

		/// <summary>
		/// For each map, the styleUrl of its "normal" pair is resolved through GetStyle and
		/// registered under the map's "#"-prefixed id. A placemark that references the map then
		/// gets its normal style. _styleMaps keeps the raw id, and Add throws on a duplicate id,
		/// which Read's catch logs.
		/// </summary>
		private void ProcessStyleMaps(ICollection<StyleMap> styleMaps)
		{
			if (styleMaps == null)
			{
				return;
			}

			foreach (StyleMap sm in styleMaps)
			{
				foreach (Pair pair in sm.Pairs)
				{
					if (pair.Key == "normal")
					{
						string id = sm.Id.StartsWith("#") || sm.Id == DEFAULT_STYLE_ICON ? sm.Id : "#" + sm.Id;
						if (!_styles.ContainsKey(id))
						{
							_styles.Add(id, GetStyle(pair.StyleUrl));
						}
					}
				}
				_styleMaps.Add(sm.Id, sm);
			}
		}

		/// <summary>
		/// The first check uses the raw id and the second uses the normalised id, so "red" and
		/// "#red" end up as one entry. The first one registered wins.
		/// </summary>
		private void ReadStyle(Style style)
		{
			if (style == null)
			{
				return;
			}

			if (!string.IsNullOrEmpty(style.Id) && !_styles.ContainsKey(style.Id))
			{
				// all styles ids should start with a # when added to table
				string styleId = style.Id.StartsWith("#") || style.Id == DEFAULT_STYLE_ICON ? style.Id : "#" + style.Id;
				if (!_styles.ContainsKey(styleId))
				{
					_styles.Add(styleId, style);
				}
			}

			var iconStyle = style as IconStyle;
			if (iconStyle != null && iconStyle.Icon != null && iconStyle.Icon.href != null)
			{
				// Icon styles start their image fetch as soon as the style is read, before any
				// placemark asks for the icon.
				DownloadIcon(iconStyle.Icon, null);
			}

			// Nested styles are read recursively with the same rules.
			foreach (Style s in style.Lists)
			{
				ReadStyle(s);
			}
		}

		private void DownloadIcon(KMLib.Icon icon, Func<UIImage, UIImage> postDownloadAction)
		{
			if (icon == null)
			{
				return;
			}

			string url = icon.href;
			if (string.IsNullOrEmpty(url))
			{
				return;
			}

			// Duplicate checks use the href before resolution, which matches the href key that
			// every loaded icon is also stored under.
			if (!_iconDownloads.Contains(url) && !_icons.ContainsKey(url))
			{
				if (url.ToLower().StartsWith("root://"))
				{
					return;
				}
				if (!url.ToLower().StartsWith("http"))
				{
					url = Path.Substring(0, Path.LastIndexOf('/') + 1) + url;
					if (url.ToLower().StartsWith("http"))
					{
						DownloadFromWeb(icon, url, postDownloadAction);
					}
					else if (File.Exists(url))
					{
						// A local image is loaded on the calling thread, and the optional
						// transform runs before storing.
						var img = UIImage.FromFile(url);
						if (postDownloadAction != null)
						{
							img = postDownloadAction.Invoke(img);
						}
						lock(_icons)
						{
							if (!_icons.ContainsKey(url))
							{
								_icons.Add(url, img);
							}
							if (!_icons.ContainsKey(icon.href))
							{
								_icons.Add(icon.href, img);
							}
						}
					}
					else
					{
						Logging.Instance.LogInformation("KML icon does not exist at " + url);
					}
				}
				else
				{
					DownloadFromWeb(icon, url, postDownloadAction);
				}
			}
		}

		/// <summary>
		/// Returns without marking the URL when offline, so a later call can try again. Otherwise
		/// the calling thread is blocked, polling every 500 ms while the static count of active
		/// downloads exceeds MAX_IMAGE_LOAD_THREADS.
		/// </summary>
		private void DownloadFromWeb(KMLib.Icon icon, string url, Func<UIImage, UIImage> postDownloadAction)
		{
			if (!Reachability2.Instance.IsInternetAvailable())
			{
				return;
			}

			_iconDownloads.Add(url);

			while (s_imageLoadThreads > MAX_IMAGE_LOAD_THREADS)
			{
				Console.WriteLine("Waiting to load " + url);
				Thread.Sleep(500);
			}
			// The counter is shared by all files and is decremented in the finally block whatever
			// the outcome.
			Interlocked.Increment(ref s_imageLoadThreads);
			Console.WriteLine("Downloading KML icon: " + url);
			PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Background, async () =>
			{
				try
				{
					// Each icon request gets a 7-second timeout.
					var timeout = new CancellationTokenSource(TimeSpan.FromMilliseconds(7000));
					// Plain http is rewritten to https before the request, so the image is stored
					// under the https URL and under the href.
					if (url.ToLower().StartsWith("http://"))
					{
                        url = "https://" + url.Substring("http://".Length);
					}
					var request = _webClient.CreateRequest(url, null);
					request.Method = "GET";
					request.AddHeader("User-Agent", "GoogleEarth/5.1.3533.1731(X11;Linux (2.6.31.0);en-US;kml:2.2;client:Free;type:default)");
					var bytes = await _webClient.SendRequest(request, timeout.Token, null).ConfigureAwait(false);
					var img = new UIImage(Foundation.NSData.FromArray(bytes));

					if (postDownloadAction != null)
					{
						// The transform, such as overlay reprojection, runs on the background
						// thread before the image is stored.
						img = postDownloadAction.Invoke(img);
					}

					lock(_icons)
					{
						if (!_icons.ContainsKey(url))
						{
							_icons.Add(url, img);
						}
						if (!_icons.ContainsKey(icon.href))
						{
							_icons.Add(icon.href, img);
						}
					}
				}
				catch (Exception ex)
				{
					Logging.Instance.LogError("KmlFile.DownloadIcon() " + url, ex.Message);
				}
				finally
				{
					Interlocked.Decrement(ref s_imageLoadThreads);
				}
			});
		}

		/// <summary>
		/// Sorts one feature into the right list by type. Folders are handled by recursion, and
		/// features that need remote data get their fetches started.
		/// </summary>
		public void ReadFeature(AFeature feature, bool initializing)
		{
			if (feature == null)
			{
				return;
			}

			if (feature.styleUrl != null && feature.styleUrl.StartsWith("http"))
			{
				string[] tmp = feature.styleUrl.Split('#');
				if (tmp.Length == 2)
				{
					string url = tmp[0];
                    if (url.ToLower().StartsWith("http://"))
                    {
                        url = "https://" + url.Substring("http://".Length);
                    }

                    string styleName = tmp[1];
					feature.styleUrl = styleName;
					if (!_downloadedStyleUrls.Contains(url))
					{
						_downloadedStyleUrls.Add(url);
						try
						{
							var request = _webClient.CreateRequest(url, null);
							request.Method = "GET";
							request.AddHeader("user-agent",
							               "GoogleEarth/5.1.3533.1731(X11;Linux (2.6.31.0);en-US;kml:2.2;client:Free;type:default)");
							// The style document is fetched synchronously on the calling thread,
							// with a cancellation token that never fires.
							var data = _webClient.SendRequest(request, new CancellationToken(), null).ConfigureAwait(false).GetAwaiter().GetResult();
							// The fetched file becomes a child of this file, so its contents count
							// towards this file's BoundingBox.
							KmlFile kmlFile = new KmlFile(System.Text.Encoding.UTF8.GetString(data), kmlManager, this);
							// The icon table is shared before Read, so icons named by the fetched
							// styles land in this file's table.
							kmlFile._icons = _icons;
							kmlFile.Read(false);
							foreach (Style s in kmlFile.Styles)
							{
								AddStyle(s);
							}
							// The fetched file's style maps are registered here as well, resolved
							// against this file's styles, which now include the merged ones.
							ProcessStyleMaps(kmlFile._styleMaps.Values);
						}
						catch (Exception e)
						{
							Logging.Instance.LogError("KmlFile.ReadFeature() download styles kml: " + feature.styleUrl, e.Message);
						}
					}
				}
			}

			if (feature.Styles != null)
			{
				foreach (Style s in feature.Styles)
				{
					ReadStyle(s);
				}
			}


			var placemark = feature as Placemark;
			if (placemark != null)
			{
				// The placemark is stored as-is; searches and obstacle checks use its geometry
				// directly.
				_placemarks.Add(placemark);
				return;
			}

			var folder = feature as Folder;
			if (folder != null)
			{
				foreach (AFeature f in folder.List)
				{
					// Region inheritance cascades down through nested folders.
					if (f.Region == null && folder.Region != null)
					{
						f.Region = folder.Region;
					}
					ReadFeature(f, initializing);
				}
				return;
			}

			var groundOverlay = feature as GroundOverlay;
			if (groundOverlay != null)
			{
				// Overlays with a refresh mode are reprojected on each load and never cached to
				// disk. Others reuse a cached PNG named after the href's file name. Reprojection
				// reads each LatLonBox corner as Y = latitude and X = longitude.
				if (groundOverlay.Icon != null && groundOverlay.Icon.refreshModeSpecified)
				{
					DownloadIcon(groundOverlay.Icon, img =>
					{
						var ov = KmlImageReprojector.Reproject(img.CGImage, (float)groundOverlay.LatLonBox.TopLeft.Y, (float)groundOverlay.LatLonBox.TopLeft.X,
																(float)groundOverlay.LatLonBox.BottomRight.Y, (float)groundOverlay.LatLonBox.BottomRight.X);
						img.Dispose();
						return ov;
					});
				}
				else
				{
					string cachedImageFilePath = GenerateCachePathForFileName(System.IO.Path.GetFileName(groundOverlay.Icon.href));

					// An image already held under this href (read before a reload, or shared by
					// another overlay) is kept. Background downloads add icons too, hence the lock.
					if (File.Exists(cachedImageFilePath))
					{
						lock(_icons)
						{
							if (!_icons.ContainsKey(groundOverlay.Icon.href))
							{
								_icons.Add(groundOverlay.Icon.href, UIImage.FromFile(cachedImageFilePath));
							}
						}
						Console.WriteLine("Using cached image file");
					}
					else
					{
						Console.WriteLine("Downloading and caching image file");
						DownloadIcon(groundOverlay.Icon, img =>
						{
							// The reprojected image is saved to the cache path, so later reads
							// take the cached branch. A save error is logged and the image is
							// still returned.
							var ov = KmlImageReprojector.Reproject(img.CGImage, (float)groundOverlay.LatLonBox.TopLeft.Y, (float)groundOverlay.LatLonBox.TopLeft.X,
																	(float)groundOverlay.LatLonBox.BottomRight.Y, (float)groundOverlay.LatLonBox.BottomRight.X);
							img.Dispose();

							string e;
							ov.SaveAsPNG(cachedImageFilePath, out e);
							if (e != null)
							{
								Logging.Instance.LogError(e);
							}

							return ov;
						});
					}
				}
				// The overlay is listed even when its image has not arrived yet or failed to load.
				_groundOverlays.Add(groundOverlay);
				return;
			}

			// The Url and Link elements are handled independently, so one link can start two
			// downloads.
			var networkLink = feature as NetworkLink;
			if (networkLink != null)
			{
				_networkLinks.Add(networkLink);

				if (networkLink.Url != null && networkLink.Url.Href != null)
				{
					PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Background, async () =>
					{
						try
						{
							await _kmlDownloader.DownloadKmlFileAsync(networkLink.Url.Href, this);
						}
						catch (Exception e)
						{
							Logging.Instance.LogError("KmlFile DownloadKmlFileAsync error: " + e.Message);
						}
					});
				}
				if (networkLink.Link != null && networkLink.Link.href != null)
				{
					// On-interval links refresh at the larger of refreshInterval and
					// viewRefreshTime, raised to at least MAX_REFRESH_INTERVAL_SEC. Example: 0.5
					// and 0 give 1 second.
					if (networkLink.Link.refreshModeSpecified && networkLink.Link.refreshMode == RefreshMode.onInterval)
					{

                        float refreshInterval = networkLink
                            .Link.refreshInterval > networkLink
                            .Link.viewRefreshTime ? networkLink.Link.refreshInterval : networkLink.Link.viewRefreshTime;

						if (refreshInterval < MAX_REFRESH_INTERVAL_SEC)
						{
							refreshInterval = MAX_REFRESH_INTERVAL_SEC;
						}

                        string url = networkLink.Link.href;
                        // Returning here when offline or already in progress also skips the
                        // refresh-time registration below.
                        if (!Reachability2.Instance.IsInternetAvailable())
                        {
                            return;
                        }
                        // The unlocked check is a quick exit; the check under the lock decides who
                        // claims the URL.
                        if (_inProgress.Contains(url))
                        {
                            return;
                        }
                        lock (_inProgressLock)
                        {
                            if (_inProgress.Contains(url))
                            {
                                return;
                            }
                            _inProgress.Add(url);
                        }
                        Console.WriteLine("Start download of network link content for {0}", url);
                        try
                        {
                            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Background, async () =>
                            {                                
                                try
                                {
                                    await _kmlDownloader.DownloadKmlFileAsync(url, this);

                                    Console.WriteLine("Finished download of network link content for {0}", url);
                                    if (NetworkDataDownloaded != null)
                                    {
                                        NetworkDataDownloaded(this, EventArgs.Empty);
                                    }
                                }
                                catch (Exception e)
                                {
                                    Logging.Instance.LogError("KmlFile DownloadKmlFileAsync error2: " + e.Message);
                                }
                                finally
                                {
                                    // The URL is released once the download has ended, in all
                                    // cases, so a later refresh can claim it again.
                                    lock (_inProgressLock)
                                    {
                                        _inProgress.Remove(url);
                                    }
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("KML timer fail: {0} , error: {1}", url,  ex);
                            Logging.Instance.LogError($"KML interval timer has been disposed for: {url}");
                        }


                        // Records this URL's interval and the current time with the manager, only
                        // after this call claimed the download.
                        kmlManager.UpdateFeedRefreshTime(this, refreshInterval, url, DateTime.Now);
                    }
					else
					{
						// Other refresh modes download once, without in-progress tracking and
						// without registering a refresh time.
						PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Background, async () =>
						{
							try
							{

								await _kmlDownloader.DownloadKmlFileAsync(networkLink.Link.href, this);

								Console.WriteLine("2Finished download of network link content for {0}", networkLink.Link.href);
								if (NetworkDataDownloaded != null)
								{
									NetworkDataDownloaded(this, EventArgs.Empty);
								}
							}
							catch (Exception e)
							{
								Logging.Instance.LogError("KmlFile DownloadKmlFileAsync error3: " + e.Message);
							}
						});
					}
				}

				return;
			}

			var screenOverlay = feature as ScreenOverlay;
			if (screenOverlay != null)
			{
				return;
			}

			// Any other feature type is only logged to the console.
			Console.WriteLine("Unsupporterd KML feature: {0}", feature.GetType());
		}

		/// <summary>
		/// Applies the same id normalisation as ReadStyle, but it does not download icons or
		/// recurse into nested styles. It is used for styles merged from a fetched child file.
		/// </summary>
		internal void AddStyle(Style style)
		{
			if (style == null)
			{
				return;
			}

			string id = style.Id;
			if (!string.IsNullOrEmpty(id) && !_styles.ContainsKey(id))
			{
				// all styles ids should start with a # when added to table
				id = id.StartsWith("#") || id == DEFAULT_STYLE_ICON ? id : "#" + id;
				if (!_styles.ContainsKey(id))
				{
					_styles.Add(id, style);
				}
			}
		}

		/// <summary>
		/// The id must match a stored key exactly, so callers need the "#" form. A miss falls back
		/// to the DEFAULT_STYLE_ICON key, and the indexer throws KeyNotFoundException if no style
		/// was registered under it.
		/// </summary>
		public Style GetStyle(string id)
		{
			if (!string.IsNullOrEmpty(id) && _styles.ContainsKey(id))
			{
				return _styles[id];
			}
			return _styles[DEFAULT_STYLE_ICON];
		}

		/// <summary>
		/// The first image added for a URL wins. This method does not lock.
		/// </summary>
		public void AddIcon(string url, UIImage icon)
		{
			if (!_icons.ContainsKey(url))
			{
				_icons.Add(url, icon);
			}
		}

		/// <summary>
		/// Returns null for a missing or empty URL.
		/// </summary>
		public UIImage GetIcon(string url)
		{
			if (!string.IsNullOrEmpty(url) && _icons.ContainsKey(url))
			{
				return _icons[url];
			}
			return null;
		}

		/// <summary>
		/// Matches case-insensitively on substrings, so an empty str matches every named placemark.
		/// Placemarks without a name never match.
		/// </summary>
		public IList<Placemark> SearchPlacemarks(string str)
		{
			IList<Placemark> results = new List<Placemark>();

			for (int i = 0; i < _placemarks.Count; i++)
			{
				var pm = _placemarks[i];
				if (pm.name != null && pm.name.ToLower().Contains(str.ToLower()))
				{
					results.Add(pm);
				}
			}

			return results;
		}

		/// <summary>
		/// Projects to Spherical Mercator and narrows to float for the polygon helpers.
		/// </summary>
		private static Point LocationToSmcPointF(Location location)
		{
			PrecisionPoint point = SphericalMercator.LatLonToProjection(location.Latitude, location.Longitude);
			return new Point((float) point.X, (float) point.Y);
		}

		private static Point LocationToSmcPointF(double latitude, double longitude)
		{
			PrecisionPoint point = SphericalMercator.LatLonToProjection(latitude, longitude);
			return new Point((float)point.X, (float)point.Y);
		}

		private static int s_imageLoadThreads;
		/// <summary>
		/// Used as the lower bound, in seconds, on network link refresh intervals.
		/// </summary>
		private const int MAX_REFRESH_INTERVAL_SEC = 1;
		private const int MAX_IMAGE_LOAD_THREADS = 10;
		/// <summary>
		/// Example: an object whose top is 100 m, checked at a current altitude of 150 m, gives
		/// 191.44 &gt; 150, so it counts.
		/// </summary>
		private const double OBSTACLE_ALTITUDE_RANGE_METRES = 91.44; // 300 feet

		/// <summary>
		/// Appends to the caller's lists rather than replacing them, keeping obstacles and
		/// obstacleShapes index-aligned. Below 13.8889 m/s the warning area is a 12-point ring of
		/// radius 500 m. Otherwise it is a wedge made of the current point and three points one
		/// minute of travel ahead. Example: at 50 m/s the wedge reaches 3000 m.
		/// </summary>
		public void GetObstaclesInPath(Location currentLocation, Distance currentAltitude, Bearing bearing, Speed speed,
												 ref IList<Placemark> obstacles, ref IList<IList<Point>> obstacleShapes)
		{
			Point[] warnArea;
			if (speed.MetresPerSecond < 13.8889f) // 50 kmph
			{
				warnArea = new []
				{
						LocationToSmcPointF(CalculationService.PointAtBearingFrom(currentLocation, new Bearing(0, BearingUnit.Degrees), new Distance(500, DistanceUnit.Metres))),
						LocationToSmcPointF(CalculationService.PointAtBearingFrom(currentLocation, new Bearing(30, BearingUnit.Degrees), new Distance(500, DistanceUnit.Metres))),
						LocationToSmcPointF(CalculationService.PointAtBearingFrom(currentLocation, new Bearing(60, BearingUnit.Degrees), new Distance(500, DistanceUnit.Metres))),
						LocationToSmcPointF(CalculationService.PointAtBearingFrom(currentLocation, new Bearing(90, BearingUnit.Degrees), new Distance(500, DistanceUnit.Metres))),
						LocationToSmcPointF(CalculationService.PointAtBearingFrom(currentLocation, new Bearing(120, BearingUnit.Degrees), new Distance(500, DistanceUnit.Metres))),
						LocationToSmcPointF(CalculationService.PointAtBearingFrom(currentLocation, new Bearing(150, BearingUnit.Degrees), new Distance(500, DistanceUnit.Metres))),
						LocationToSmcPointF(CalculationService.PointAtBearingFrom(currentLocation, new Bearing(180, BearingUnit.Degrees), new Distance(500, DistanceUnit.Metres))),
						LocationToSmcPointF(CalculationService.PointAtBearingFrom(currentLocation, new Bearing(210, BearingUnit.Degrees), new Distance(500, DistanceUnit.Metres))),
						LocationToSmcPointF(CalculationService.PointAtBearingFrom(currentLocation, new Bearing(240, BearingUnit.Degrees), new Distance(500, DistanceUnit.Metres))),
						LocationToSmcPointF(CalculationService.PointAtBearingFrom(currentLocation, new Bearing(270, BearingUnit.Degrees), new Distance(500, DistanceUnit.Metres))),
						LocationToSmcPointF(CalculationService.PointAtBearingFrom(currentLocation, new Bearing(300, BearingUnit.Degrees), new Distance(500, DistanceUnit.Metres))),
						LocationToSmcPointF(CalculationService.PointAtBearingFrom(currentLocation, new Bearing(330, BearingUnit.Degrees), new Distance(500, DistanceUnit.Metres)))
					};
			}
			else
			{
				Location left = CalculationService.PointAtBearingFrom(currentLocation, bearing, new Distance(speed.MetresPerSecond * 60, DistanceUnit.Metres));
				Location right = CalculationService.PointAtBearingFrom(currentLocation,
																	   bearing - new Bearing(15, BearingUnit.Degrees),
																		new Distance(speed.MetresPerSecond * 60, DistanceUnit.Metres));
				Location middle = CalculationService.PointAtBearingFrom(currentLocation,
																		bearing + new Bearing(15, BearingUnit.Degrees),
																		new Distance(speed.MetresPerSecond * 60, DistanceUnit.Metres));

				// The wedge vertices are ordered as the current point, then bearing −15°, bearing,
				// and bearing +15°.
				warnArea = new[] { LocationToSmcPointF(currentLocation), LocationToSmcPointF(right), LocationToSmcPointF(left), LocationToSmcPointF(middle) };
			}

			List<Point> warnAreaList = new List<Point>(warnArea);
			for (int i = 0; i < _placemarks.Count; i++)
			{
				Placemark pm = _placemarks[i];

				// Only these four geometry types are tested; other placemarks are ignored.
				switch (pm.GeometryType)
				{
					case GeometryType.Point:
						if (pm.Point.Altitude + OBSTACLE_ALTITUDE_RANGE_METRES > currentAltitude.Metres)
						{
							Point location = LocationToSmcPointF(pm.Point.Latitude, pm.Point.Longitude);
							if (Vector.ShapeHelper.PolygonContains(location, warnAreaList))
							{
								obstacles.Add(pm);
								obstacleShapes.Add(new List<Point> { location });
							}
						}
						break;
					case GeometryType.LineString:
						GetObstaclesInPathForLineString(pm, pm.LineString, currentAltitude, warnAreaList, obstacles, obstacleShapes);
						break;
					case GeometryType.Polygon:
						GetObstaclesInPathForPolygon(pm, pm.Polygon, currentAltitude, warnAreaList, obstacles, obstacleShapes);
						break;
					case GeometryType.MultiGeometry:
						foreach (LineString ls in pm.MultiGeometry.LineStrings)
						{
							GetObstaclesInPathForLineString(pm, ls, currentAltitude, warnAreaList, obstacles, obstacleShapes);
						}
						foreach (Polygon polygon in pm.MultiGeometry.Polygons)
						{
							GetObstaclesInPathForPolygon(pm, polygon, currentAltitude, warnAreaList, obstacles, obstacleShapes);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Only the outer boundary is used. The ring's highest Z decides the altitude test, and the
		/// coordinates are read as X = longitude and Y = latitude. The ring needs at least one
		/// coordinate.
		/// </summary>
		private void GetObstaclesInPathForPolygon(Placemark placemark, Polygon polygon, Distance currentAltitude, IList<Point> warnArea, IList<Placemark> obstacles, IList<IList<Point>> obstacleShapes)
		{
			double minAltitude = polygon.OuterBoundaryIs.LinearRing.Coordinates[0].Z;
			double maxAltitude = polygon.OuterBoundaryIs.LinearRing.Coordinates[0].Z;
			List<Point> points = new List<Point>(polygon.OuterBoundaryIs.LinearRing.Coordinates.Count);
			for (int i = 0; i < polygon.OuterBoundaryIs.LinearRing.Coordinates.Count; i++)
			{
				Point3D location3D = polygon.OuterBoundaryIs.LinearRing.Coordinates[i];
				if (location3D.Z > maxAltitude)
				{
					maxAltitude = location3D.Z;
				}
				if (location3D.Z < minAltitude)
				{
					minAltitude = location3D.Z;
				}
				points.Add(LocationToSmcPointF(location3D.Y, location3D.X));
			}

			if (maxAltitude + OBSTACLE_ALTITUDE_RANGE_METRES > currentAltitude.Metres && Vector.ShapeHelper.DoPolygonsIntersect(points, warnArea))
			{
				obstacles.Add(placemark);
				obstacleShapes.Add(points);
			}
		}

		/// <summary>
		/// Uses the highest Z with the same altitude margin. The list is already stored in
		/// obstacleShapes when the reversed interior vertices are appended, so the stored shape
		/// traces out and back: A,B,C,D becomes A,B,C,D,C,B.
		/// </summary>
		private void GetObstaclesInPathForLineString(Placemark placemark, LineString lineString, Distance currentAltitude, List<Point> warnArea, IList<Placemark> obstacles, IList<IList<Point>> obstacleShapes)
		{
			double minAltitude = lineString.coordinates[0].Z;
			double maxAltitude = lineString.coordinates[0].Z;
			Shapes.Polygon poly = new Shapes.Polygon(warnArea);
			List<Point> points = new List<Point>(lineString.coordinates.Count);
			for (int i = 0; i < lineString.coordinates.Count; i++)
			{
				Point3D location3D = lineString.coordinates[i];
				if (location3D.Z > maxAltitude)
				{
					maxAltitude = location3D.Z;
				}
				if (location3D.Z < minAltitude)
				{
					minAltitude = location3D.Z;
				}
				points.Add(LocationToSmcPointF(location3D.Y, location3D.X));
			}

			if (maxAltitude + OBSTACLE_ALTITUDE_RANGE_METRES > currentAltitude.Metres && poly.IntersectsOrContainsLine(points))
			{
				obstacles.Add(placemark);

				obstacleShapes.Add(points);
				for (int i = points.Count - 2; i > 0; i--)
				{
					points.Add(points[i]);
				}
			}
		}

		/// <summary>
		/// Merges the regions of overlays, placemarks and each child with LargestOf, starting from
		/// null. It returns null when none of them yields a region.
		/// </summary>
		public Region BoundingBox
		{
			get
			{
				Region region = null;
				if (GroundOverlays.Count > 0)
				{
					Region groundOverlaysRegion = GetRegionFromGroundOverlays();
					if (groundOverlaysRegion != null)
						region = groundOverlaysRegion.LargestOf(region);
				}

				if (Placemarks.Count > 0)
				{
					Region placemarksRegion = GetRegionFromPlacemarks();
					if (placemarksRegion != null)
						region = placemarksRegion.LargestOf(region);
				}

				if (Children.Count > 0)
				{
					foreach (var kmlFile in Children)
					{
						if (kmlFile.BoundingBox != null)
							region = kmlFile.BoundingBox.LargestOf(region);
					}
				}

				return region;
			}
		}

		/// <summary>
		/// The first overlay seeds the edges, and later overlays can only widen them.
		/// </summary>
		private Region GetRegionFromGroundOverlays()
		{
			if (GroundOverlays.Count == 0) return null;
			double west = 0;
			double north = 0;
			double east = 0;
			double south = 0;
			int i = 0;
			foreach (GroundOverlay groundOverlay in GroundOverlays)
			{
				if (i == 0)
				{
					west = groundOverlay.LatLonBox.west;
					north = groundOverlay.LatLonBox.north;
					east = groundOverlay.LatLonBox.east;
					south = groundOverlay.LatLonBox.south;
				}

				if (groundOverlay.LatLonBox.north > north)
				{
					north = groundOverlay.LatLonBox.north;
				}
				if (groundOverlay.LatLonBox.west < west)
				{
					west = groundOverlay.LatLonBox.west;
				}
				if (groundOverlay.LatLonBox.east > east)
				{
					east = groundOverlay.LatLonBox.east;
				}
				if (groundOverlay.LatLonBox.south < south)
				{
					south = groundOverlay.LatLonBox.south;
				}
				i++;
			}
			var region = new Region(new Location(north, west), new Location(south, east));
			// A degenerate box is widened. Example: north = south = 10 and west = east = 20 give
			// north 11 and west 19, so the region runs from (11,19) to (10,20).
			if (region.IsPoint)
			{
				north = (north > 89) ? north : north + 1;
				west = (west > -189) ? west - 1 : west;
				south = (south < -89) ? south - 1 : south;
				east = (east > 189) ? east + 1 : east;

				region = new Region(new Location(north, west), new Location(south, east));
			}
			return region;
		}

		/// <summary>
		/// Only Point and LineString placemarks contribute. Here "west" holds the minimum latitude,
		/// "north" the maximum latitude, "east" the minimum longitude and "south" the maximum
		/// longitude. Example: points at (10,20) and (12,25) give the region (12,20) to (10,25).
		/// </summary>
		private Region GetRegionFromPlacemarks()
		{
			if (Placemarks.Count == 0) return null;
			double west = 0;
			double north = 0;
			double east = 0;
			double south = 0;
			int i = 0;
			foreach (Placemark placemark in Placemarks)
			{
				switch (placemark.GeometryType)
				{
					case GeometryType.Point:
						if (i == 0)
						{
							west = Convert.ToDouble(placemark?.Point?.Latitude);
							north = Convert.ToDouble(placemark?.Point?.Latitude);
							east = Convert.ToDouble(placemark?.Point?.Longitude);
							south = Convert.ToDouble(placemark?.Point?.Longitude);
						}

						if (placemark.Point.Latitude > north)
						{
							north = placemark.Point.Latitude;
						}
						if (placemark.Point.Latitude < west)
						{
							west = placemark.Point.Latitude;
						}
						if (placemark.Point.Longitude > south)
						{
							south = placemark.Point.Longitude;
						}
						if (placemark.Point.Longitude < east)
						{
							east = placemark.Point.Longitude;
						}
						i++;
						break;
					case GeometryType.LineString:
						var lineString = placemark.Geometry as LineString;
						// Within one line, w holds the maximum Y, n the minimum Y, e the maximum X
						// and s the minimum X. Those values are then merged into the totals above.
						double w = lineString.coordinates[0].Y;
						double n = lineString.coordinates[0].Y;
						double e = lineString.coordinates[0].X;
						double s = lineString.coordinates[0].X;
						foreach (Point3D lineStringPoint in lineString.coordinates)
						{
							if (lineStringPoint.Y > w)
							{
								w = lineStringPoint.Y;
							}
							if (lineStringPoint.Y < n)
							{
								n = lineStringPoint.Y;
							}
							if (lineStringPoint.X > e)
							{
								e = lineStringPoint.X;
							}
							if (lineStringPoint.X < s)
							{
								s = lineStringPoint.X;
							}
						}

						if (i == 0)
						{
							west = n;
							north = w;
							east = s;
							south = e;
						}

						if (w > north)
						{
							north = w;
						}
						if (n < west)
						{
							west = n;
						}
						if (e > south)
						{
							south = e;
						}
						if (s < east)
						{
							east = s;
						}
						i++;
						break;
				}
			}

			var region = new Region(new Location(north, east), new Location(west, south));
			// Example: a single point at latitude 10 and longitude 20 becomes the region (11,19)
			// to (10,20).
			if (region.IsPoint)
			{
				north = (north > 89) ? north : north + 1;
				east = (east > -189) ? east - 1 : east;
				west = (west < -89) ? west - 1 : west;
				south = (south > 189) ? south + 1 : south;

				region = new Region(new Location(north, east), new Location(west, south));
			}
			return region;
		}

		/// <summary>
		/// URLs of on-interval network link downloads currently running for this file. They are
		/// added and removed under _inProgressLock.
		/// </summary>
		private System.Collections.Generic.HashSet<string> _inProgress = new System.Collections.Generic.HashSet<string>();
		private object _inProgressLock = new object();

		private readonly object _reloadLock = new object();
		private string _imageCachePathPrefix;

		/// <summary>
		/// Parses before taking the lock, and keeps the current data if parsing fails. Only the
		/// feature lists are cleared. Styles, style maps, icons, fetched style URLs and children
		/// stay, so their existing entries keep winning.
		/// </summary>
		internal void ReloadKml(string kml)
		{
			KMLRoot newRoot = null;
			try
			{
				newRoot = KMLRoot.FromXml(FixInvalidXml(kml));
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("ReloadKml failed " + ex.Message);
			}

			if (newRoot == null)
			{
				return;
			}

			lock(_reloadLock)
			{
				_kmlRoot = newRoot;
				_placemarks.Clear();
				_networkLinks.Clear();
				_groundOverlays.Clear();
				_screenOverlays.Clear();
				Read();
			}
		}
	}
}
