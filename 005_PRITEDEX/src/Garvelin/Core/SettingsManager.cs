/*
 * Holds the app's user settings as typed static properties over a key-value store obtained from
 * NSDefaultsResolver; the Set helpers synchronize the store after every write. Many properties
 * keep a static cache field that the static constructor fills from the store once, so their
 * getters never read the store again, while the others read through on every access. After
 * loading, the static constructor runs Setup, which applies a fall-through chain of versioned
 * default changes from the stored settings version up to 70, records the version and then copies
 * network endpoints from NetworkSettings.Current. Several setters raise static events or change
 * related settings: the AppScope setter applies a whole preset, and the user id setter re-points
 * the per-user data directories. The key strings are what is persisted, so changing one loses the
 * value saved under it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Foundation;
using UIKit;
using System.Globalization;
using System.Threading;
using System.Drawing;
using System.Security.Cryptography;
using Garvelin.Common;
using Garvelin.Components.Common;
using Color = System.Drawing.Color;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Components.Common.Extensions;
using PRITEDEX.Freedom.Settings;
using Garvelin.iOS.Settings;
using Garvelin.Components.Authentication;
using Garvelin.Desktop.IO;
using CoreGraphics;

namespace Garvelin.Core
{
	/// <summary>
	/// Static, so every member is process-wide; the first touch of any member runs the static
	/// constructor, which loads the cached fields and runs the version migration before that
	/// member's code executes.
	/// </summary>
	public static class SettingsManager
	{
		#region Generic Methods

		public static readonly int SystemMemoryMegabytes;
		/// <summary>
		/// Settings version read from the store before Setup migrates it to 70, so later code such
		/// as DeleteVectorFiles can still tell which version this install started from on this
		/// launch.
		/// </summary>
		public static readonly int InitialRunSettingsVersion;

		public static bool UseGAR = false;
		/// <summary>
		/// Backing store for every Get and Set helper below; it is assigned first in the static
		/// constructor because every later load in that constructor reads through it.
		/// </summary>
		private static readonly NSDefaults Settings;
		/// <summary>
		/// Not persisted and not loaded from the store, so it starts false on each launch.
		/// </summary>
		private static bool _useRainRadarTiles;

		/// <summary>
		/// Loads each cached setting from the store into its static field, then records the
		/// pre-migration version and runs Setup. A cached property with no load line here starts at
		/// its type default on every launch, even though its setter persists it. Non-const key
		/// fields such as SHOW_OBSTRUCTIONS and TRIAL_MODE get their initializers before this body
		/// runs, so they already hold their strings when read here.
		/// </summary>
		static SettingsManager()
		{
		    // Must stay first, because GetBoolean, GetInt and the other helpers used below all go
		    // through Settings.
		    Settings = NSDefaultsResolver.Resolve();
            s_updateNotamsAutomatically = GetBoolean(UPDATE_NOTAMS_AUTOMATICALLY);
		    s_notamsUpdatePeriod = GetInt(NOTAMS_UPDATE_PERIOD);
		    s_notamsShowAtZoomLevel = GetInt(NOTAMS_SHOW_AT_ZOOM_LEVEL);
		    s_notamsHideAtZoomLevel = GetInt(NOTAMS_HIDE_AT_ZOOM_LEVEL);

            // A stored 0 is mapped to AppScope.ACANS; any other stored int is cast straight to the
            // enum without a range check.
            s_scope = GetInt(SCOPE) == 0 ? AppScope.ACANS : (AppScope)GetInt(SCOPE);
			w_scope = (WindScope)GetInt(WSCOPE);
		    _showRubberBand = GetBoolean(SHOW_RUBBER_BAND);
		    _rubberBandPointsToEndOfRoute = GetBoolean(RUBBER_BAND_POINTS_TO_END_OF_ROUTE);
		    s_maximiseMapInFrontOfCurrentLocationMultiplier = GetFloat(MAXIMISE_MAP_IN_FRONT_OF_CURRENT_LOCATION_MULTIPLIER);
		    s_showWeatherOnMap = GetBoolean(SHOW_WEATHER_ON_MAP);
		    s_showRainradarOnMap = GetBoolean(SHOW_RAINRADAR_ON_MAP);
		    s_showAirfieldWeatherOnMap = GetBoolean(SHOW_AIRFIELD_WEATHER_ON_MAP);
		    s_showWindWithWeather = GetBoolean(SHOW_WIND_WITH_WEATHER);
		    s_disableInternetRequests = GetBoolean(DISABLE_INTERNET_REQUESTS);
            _promptForAlias = GetBoolean(PROMPT_FOR_ALIAS);
            _pendingLoginAlias = GetString(PENDING_LOGIN_ALIAS);
		    _hasDefaultLocation = GetBoolean(HAS_DEFAULT_LOCATION);
		    _thunderCloudUserId = GetInt(THUNDERCLOUD_USER_ID);
            _thunderCloudValidated = GetBoolean(THUNDERCLOUD_VALIDATED);
            _thunderCloudLastValidUser = GetString(THUNDERCLOUD_LAST_VALID_USER);
            _initialConfigurationComplete = GetBoolean(INITIAL_CONFIGURATION_COMPLETE);
            _thunderCloudGroupId = GetInt(THUNDERCLOUD_GROUP_ID);
            _thunderCloudGroupUid = GetString(THUNDERCLOUD_GROUP_UID);
		    // Decided once by whether the obstruction definition file is in the vector data
		    // directory; the field is readonly, so a file installed later is not seen until the
		    // process restarts.
		    s_obstructionsInstalled = File.Exists(Path.Combine(SystemSettings.Current.VectorDataDirectory, "ObstructionDefinition2.vector"));
            s_showObstructions = GetBoolean(SHOW_OBSTRUCTIONS);
		    // Compares the stored expiry date with the local current time; an absent or unparsable
		    // date reads as DateTime.MinValue and so gives false.
		    s_navigationValid = NavigationExpiryDate > DateTime.Now;
		    s_trialMode = GetBoolean(TRIAL_MODE);
            s_departureTime = GetDateTime(DEPARTURE_TIME);
		    s_useDepartureTime = GetBoolean(USE_DEPARTURE_TIME);
		    s_requiredArrivalTime = GetDateTime(REQUIRED_ARRIVAL_TIME);
		    s_showExtendedRunwayCentreLines = GetBoolean(SHOW_EXTENDED_RUNWAY_CENTRE_LINES);
		    s_zoomOnDestination = GetBoolean(ZOOM_ON_DESTINATION);
		    s_zoomWhenTaxiing = GetBoolean(ZOOM_WHEN_TAXIING);
		    s_trackUpMode = GetBoolean(TRACK_UP_MODE);
            s_hideScale = GetBoolean(HIDE_SCALE);
		    s_showWaypointLabelsOnMap = GetBoolean(SHOW_WAYPOINT_LABELS_ON_MAP);
            s_showTerrainShading = GetBoolean(SHOW_TERRAIN_SHADING);
            s_showRangeCircleOnMap = GetBoolean(SHOW_RANGE_CIRCLE);
            s_useWindForRangeCircle = GetBoolean(USE_WIND_FOR_RANGE);
		    s_showFuelCircle = GetBoolean(SHOW_FUEL_CIRCLE);
            s_showGrid = GetBoolean(SHOW_GRID);
		    s_syncOn3g = GetBoolean(SYNC_ON_3G);
		    s_textChat = GetBoolean(TEXT_CHAT);
		    s_showMapCoordinates = GetBoolean(SHOW_MAP_COORDINATES);
            s_hideDocumentsOnMap = GetBoolean(HIDE_DOCUMENTS_ON_MAP);
            s_redrawVectorImageWhileScrolling = GetBoolean(REDRAW_VECTOR_IMAGE_WHILE_SCROLLING);
            s_airspaceAlertsBounceInitially = GetBoolean(AIRSPACE_ALERTS_BOUNCE_INITIALLY);
            s_airspaceAlertsAppearMinimised = GetBoolean(AIRSPACE_ALERTS_APPEAR_MINIMISED);
		    s_noLoginModeEnabled = GetBoolean(NO_LOGIN_MODE_ENABLED);
            s_dataBarShowMode = (DatabarShowMode)GetInt(DATA_BAR_SHOW_MODE);
            s_disableScrollingWhileTracking = GetBoolean(DISABLE_SCROLLING_WHILE_TRACKING);
            s_upperAirspaceAlitudeMetres = GetFloat(UPPER_AIRSPACE_ALTITUDE_METRES);
            s_offsetWaypointsWhileDragging = GetBoolean(OFFSET_WAYPOINTS_WHILE_DRAGGING);
            s_hideFiveMinuteLine = GetBoolean(HIDE_FIVE_MINUTE_LINE);
            s_hidePointsOfInterest = GetBoolean(HIDE_POINTS_OF_INTEREST);
            s_hideRoute = GetBoolean(HIDE_ROUTE);
            s_showHideRouteButtonOnMap = GetBoolean(SHOW_HIDE_ROUTE_BUTTON_ON_MAP);
            s_disableSounds = GetBoolean(DISABLE_SOUNDS);
            s_alertMaxSpeedMetresPerSecond = GetFloat(ALERT_MAX_SPEED_METRES_PER_SECOND);
            s_disablePlayerTags = GetBoolean(DISABLE_PLAYER_TAGS);
		    s_enableAwesFeed = GetBoolean(ENABLE_AWES_FEED);
		    s_enableHatbox = GetBoolean(ENABLE_HATBOX);
		    s_hatboxSize = GetFloat(HATBOX_SIZE);
		    s_hatboxTransparency = GetFloat(HATBOX_TRANSPARENCY);
		    s_downloadBreadcrumbs = GetBoolean(DOWNLOAD_BREADCRUMBS);
		    s_downloadWeather = GetBoolean(DOWNLOAD_WEATHER);
		    s_syncPois = GetBoolean(SYNC_POIS);
            s_syncFlightlogs = GetBoolean(SYNC_FLIGHTLOGS);
            s_syncDocuments = GetBoolean(SYNC_DOCUMENTS);
            s_autoHideObstructionThreatIndicator = GetBoolean(AUTO_HIDE_OBSTRUCTION_THREAT_INDICATOR);
            s_obstructionVerticalWarningThresholdMetres = GetFloat(OBSTRUCTION_VERTICAL_WARNING_THRESHOLD_METRES);
            s_obstructionWarningTimeAhead = GetInt(OBSTRUCTION_WARNING_TIME_AHEAD);
            // The colour is stored as a packed RGBA int. The cast to uint reverses the (int) cast
            // in the ThreatObstructionsColour setter, and ColourFromUInt unpacks it; for example,
            // stored 0x7F7F00FF gives about (0.498, 0.498, 0, 1).
            s_threatObstructionsColour = ColourFromUInt((uint)GetInt(THREAT_OBSTRUCTIONS_COLOUR));
            s_obstructionRoutePlanWidthMetres = GetFloat(OBSTRUCTION_ROUTE_PLAN_WIDTH_METRES);
            // Goes through a small helper that reads the same key with GetFloat.
            s_obstructionMinHeightMetres = LoadObstructionMinHeightMetres();
            s_obstructionAlertFlashScreen = GetBoolean(OBSTRUCTION_ALERT_FLASH_SCREEN);
            s_obstructionAlertConeAngleDegrees = GetInt(OBSTRUCTION_ALERT_CONE_ANGLE_DEGREES);
            s_obstructionAlertConeMinWidthMetres = GetFloat(OBSTRUCTION_ALERT_CONE_MIN_WIDTH);
            s_obstructionThreatIndicatorEnabled = GetBoolean(OBSTRUCTION_THREAT_INDICATOR_ENABLED);
            s_obstructionConeOfInfluenceShow = GetBoolean(OBSTRUCTION_CONE_OF_INFLUENCE_SHOW);
            s_showVectorLabels = GetBoolean(SHOW_VECTOR_LABELS);
            s_searchMaxRadiusMetres = GetFloat(SEARCH_MAX_RADIUS);
            s_showBreadcrumbs = GetBoolean(SHOW_BREADCRUMBS);
            s_showBreadcrumbLines = GetBoolean(SHOW_BREADCRUMBLINES);
            s_transmitCurrentLocationMinimumInterval = GetInt(TRANSMIT_CURRENT_LOCATION_MINIMUM_INTERVAL);
            s_missionTimerLocalTime = GetBoolean(MISSION_TIMER_SHOW_LOCAL_TIME);
            s_circleOfUncertainty = GetInt(CIRCLE_OF_UNCERTAINTIY);
            s_showMapAnnotations = GetBoolean(SHOW_MAP_ANNOTATIONS);
            s_pitchMapdragPoint = (PitchMapDragPoint)GetInt(PITCH_MAP_DRAGPOINT);
            s_googleMapsShowsTraffic = GetBoolean(GOOGLE_MAPS_SHOWS_TRAFFIC);
            s_showOrbatDebugInfo = GetBoolean(SHOW_ORBAT_DEBUG_INFO);
            s_orbatRgbColour = GetBoolean(ORBAT_RGB_COLOUR);
		    s_airTrafficMode = GetBoolean(AIR_TRAFFIC_MODE);
		    s_airTrafficAltitudeFilter = GetInt(AIR_TRAFFIC_ALTITUDE_FILTER);
		    s_airTrafficShowIcons = GetBoolean(AIR_TRAFFIC_SHOW_ICONS);
		    s_airTrafficShowId = GetBoolean(AIR_TRAFFIC_SHOW_ID);
		    s_airTrafficShowSpeed = GetBoolean(AIR_TRAFFIC_SHOW_SPEED);
		    s_airTrafficShowVector = GetBoolean(AIR_TRAFFIC_SHOW_VECTOR);
		    s_airTrafficUseGps = GetBoolean(AIR_TRAFFIC_USE_GPS);
		    // Not persisted: the air traffic display starts enabled and the alert count starts at
		    // zero on every launch.
		    s_airTrafficDisplayDisabled = false;
            s_airTrafficOwnshipFilter = GetString(AIR_TRAFFIC_OWNSHIP_FILTER);
		    s_airTrafficAlerts = 0;
            s_roadRouteInGroundMode = GetBoolean(ROAD_ROUTE_IN_GROUND_MODE);
            s_orbatTimeout = GetInt(ORBAT_TIMEOUT);
            s_orbatShowIds = GetBoolean(ORBAT_SHOW_IDS);
            s_orbatAwesMode = GetBoolean(ORBAT_AWES_MODE);
            // With no stored identifier, a new Guid is generated but not saved here, so each
            // launch gets a different value until the Identifier setter runs. A stored string that
            // is not a valid Guid makes Guid.Parse throw, which surfaces as a
            // TypeInitializationException on every later use of the class.
            s_identifier = GetString(IDENTIFIER) == null ? Guid.NewGuid() : Guid.Parse(GetString(IDENTIFIER));
            s_thunderCloudOrganisationId = GetString(THUNDERCLOUD_ORGANISATION_ID);
            s_thunderCloudGroupName = GetString(THUNDERCLOUD_GROUP_NAME);
		    s_showDataReadoutBesideAircraftIcon = GetBoolean(SHOW_DATA_READOUT_BESIDE_AIRCRAFT_ICON);
		    s_showRouteLegDataLabels = GetBoolean(SHOW_ROUTE_LEG_DATA_LABELS);
		    s_useTimeForRouteLegDataLabels = GetBoolean(USE_TIME_FOR_ROUTE_LEG_DATA_LABELS);
		    s_useHeadingForRouteLegDataLabels = GetBoolean(USE_HEADING_FOR_ROUTE_LEG_DATA_LABELS);
		    s_routeTransparency = GetFloat(ROUTE_TRANSPARENCY);
            s_showUserLabels = GetBoolean(SHOW_USER_LABELS);
		    s_showInactiveUsers = GetBoolean(SHOW_INACTIVE_USERS);
		    s_trackedUserTrailPoints = GetInt(TRACKED_USER_TRAIL_POINTS);
            s_hideAirspaceWarnings = GetBoolean(HIDE_AIRSPACE_WARNINGS);
            s_udpLocation = GetBoolean(USE_UDP_LOCATION);
            s_snapTo = GetBoolean(SNAP_TO);
            // Distances are stored as float metres and wrapped back into Distance values here; the
            // matching setters write value.Metres.
            s_notamRouteBriefWidth = Distance.FromMeters(GetFloat(NOTAM_ROUTE_BRIEF_WIDTH));
		    s_nearbyNotamsRadius = Distance.FromMeters(GetFloat(NEARBY_NOTAMS_RADIUS));
            s_weatherRouteBriefWidth = Distance.FromMeters(GetFloat(WEATHER_ROUTE_BRIEF_WIDTH));
            s_nearbyWeatherRadius = Distance.FromMeters(GetFloat(NEARBY_WEATHER_RADIUS));
		    s_windSpeedOfflineKnots = GetFloat(WIND_SPEED_OFFLINE);
            // The wind direction is stored as float degrees.
            s_windDirectionOffline = Bearing.FromDegrees(GetFloat(WIND_DIRECTION_OFFLINE));
		    s_hideNavigationExpiryWarning = GetBoolean(HIDE_NAVIGATION_EXPIRY_WARNING);
		    s_rememberLastChecklistPosition = GetBoolean(REMEMBER_LAST_CHECKLIST_POSITION);
            s_magnetic = GetBoolean(MAGNETIC);
            s_showLargeButtonsSideTab = GetBoolean(SHOW_LARGE_BUTTONS_SIDE_TAB);
            s_showOnlyIcaoAirfields = GetBoolean(SHOW_ONLY_ICAO_AIRFIELDS);
            s_orbatFilter = GetString(ORBAT_FILTER);
            s_drawWaypointFuelCircles = GetBoolean(DRAW_WAYPOINT_FUEL_CIRCLES);
            s_fadeBetweenTileSets = GetBoolean(FADE_BETWEEN_TILE_SETS);
            s_sendWaypointsToIridium = GetBoolean(IRIDIUM_WAYPOINTS);
            s_enableGeofences = GetBoolean(ENABLE_GEOFENCES);
            s_hideGeofenceHatching = GetBoolean(HIDE_GEOFENCES_Hatching);
            s_waypointEntryCoordiateFormat = GetInt(WAYPOINT_ENTRY_COORD_FORMAT);
            s_MSASearchRadius = Distance.FromMeters(GetFloat(MIN_SAFE_ALTITUDE_SEARCH_RADIUS));
            s_MSAEnrouteCheckWidth = Distance.FromMeters(GetFloat(MIN_SAFE_ALTITUDE_ENROUTE_CHECK_WIDTH));
            s_MSASafetyNetAllowance = Distance.FromMeters(GetFloat(MIN_SAFE_ALTITUDE_SAFETY_NET_ALLOWANCE));

            s_timelineChannels = GetString(TIMELINE_CHANNELS);

            // Captured before Setup overwrites SettingsVersion with 70; after this line, reading
            // SettingsVersion no longer shows the starting version.
            InitialRunSettingsVersion = SettingsVersion;
            // Runs the migration chain; setters called inside it update both the caches loaded
            // above and the store.
            Setup();
		}

        /// <summary>
        /// Runtime-only toggle. The setter raises ShowRainRadarSettingChanged, the same event
        /// ShowRainradarOnMap raises, so handlers receive only the bool and cannot tell which of
        /// the two properties changed.
        /// </summary>
        public static bool UseRainRadarTiles
        {
            get { return _useRainRadarTiles; }
            set
            {
                _useRainRadarTiles = value;
                ShowRainRadarSettingChanged?.Invoke(null, new EventArgs<bool>(value));
            }
        }

        /// <summary>
        /// Migrates stored defaults from SettingsVersion up to 70, then applies the per-launch
        /// adjustments below the switch. Each case sets the defaults for that version and jumps to
        /// the next with goto case, so a stored version runs its own step and every later one;
        /// stored 45, for example, applies cases 45 through 69. A stored 0 runs the whole chain. A
        /// version with no label, such as 70 itself, matches nothing and goes straight to the code
        /// after the switch.
        /// </summary>
        static void Setup()
		{
			switch (SettingsVersion) { 
                case 0:
                    // First step. Later steps can overwrite values set by earlier ones, so the
                    // value left after migration is the last assignment reached in the chain.
                    ShowAirfieldWeatherOnMap = true;
					goto case 1;
				case 1:
					// These endpoint values are overwritten at the end of Setup by
					// ReloadNetworkSettings, which copies them from NetworkSettings.Current; the
					// values left after Setup are the ones from there.
					LiveServicesServerIp = "203.0.113.10";
					PeerTrackingPort = 60003;
					MapAnnotationsPort = 60004;
					// Goes through the AppScope setter, which also runs UpdateSettingsForACANS, so
					// this one line writes the whole ACANS preset.
					AppScope = AppScope.ACANS;

				    // Obstructions are switched on only when the static constructor found the
				    // definition file.
				    if (ObstructionsInstalled)
				    {
				        ShowObstructions = true;
				    }
					goto case 2;
				case 2:
					AnnotationsPort = 60005;
					goto case 4;
				case 4:
				    AirspaceAlertsBounceInitially = true;
					goto case 5;
				case 5:
					// 6000 ft converts to about 1828.8 m.
					UpperAirspacePlanningAltitudeMetres = DistanceConversions.FeetToMeters(6000.0f);
					goto case 6;
				case 6:
                    HatboxTransparency = 0.8f;
					HatboxSize = 1.0f;
					goto case 7;
				case 7:
					ObstructionWarningSecondsAhead = 15;
					// 150 ft converts to 45.72 m.
					ObstructionVerticalWarningThresholdMetres = DistanceConversions.FeetToMeters(150.0f);
                    // Stored through ColourToInt, which truncates each channel: 0.5 * 255 = 127.5
                    // becomes 127. This colour therefore packs to 0x7F7F00FF and reads back as
                    // 127/255, about 0.498.
                    ThreatObstructionsColour = new CGColor(0.5f, 0.5f, 0.0f, 1.0f);
                    ObstructionRoutePlanWidthMetres = 500.0f;
                    ObstructionsAlertFlashScreen = true;
                    OffsetWaypointsWhileDragging = true;
					goto case 8;
				case 8:
                    ObstructionAlertConeAngleDegrees = 15;
					ObstructionAlertConeMinWidthMetres = 150.0f;
					goto case 9;
				case 9:
					// 1,000,000 * 1.609344 = 1,609,344 metres, which is 1000 statute miles.
					SearchMaxRadiusMetres = 1000000.0f * 1.609344f;
					ZoomWhenTaxiing = true;
					RedrawVectorImageWhileScrolling = true;
					goto case 10;
				case 10:
					ShowBreadcrumbLines = true;
					ShowBreadcrumbs = true;
					DownloadBreadcrumbs = true;
					SyncOn3g = true;
					TextChat = true;
					// Also replaced by ReloadNetworkSettings at the end of Setup.
					AwesPort = 60009;
					SyncPois = true;
					SyncDocuments = true;
					goto case 11;
				case 11:
					// Also overwritten by ReloadNetworkSettings at the end of Setup.
					LiveServicesServerUrl = "http://service.vendor.example/";
					VectorMode = true;
					// Turned back off by case 61, so any install migrating through this step ends
					// with track-up off.
					TrackUpMode = true;

					goto case 12;
				case 12:
					MaximiseMapInFrontOfCurrentLocationMultiplier = 0.2f;
					goto case 13;
				case 13:
					CircleOfUncertainty = 5;
					ShowMapAnnotations = true;
					goto case 14;
				case 14:
					ShowOrbatDebugInfo = false;
					goto case 15;
				case 15:
					ThunderCloudGroupId = 0;
					goto case 16;
				case 16:
					OrbatRgbColour = false;
					RoadRouteInGroundMode = true;
					goto case 17;
				case 17:
					OrbatTimeout = 60;
					goto case 18;
				case 18:
					OrbatShowIds = false;
				    // Route leg labels are turned on only when the hatbox is off; an install with
				    // the hatbox enabled keeps its stored label setting.
				    if (!EnableHatbox)
				    {
				        ShowRouteLegDataLabels = true;
				    }
					goto case 19;
				case 19:
                    TrackedPeerTrailPoints = 7;
					goto case 20;
				case 20:
                    EnableAwesFeed = true;
					goto case 21;
				case 21:
					UpdateNotamsAutomatically = true;
					SnapTo = true;
					// Once the setters store metres, 50 NM is 92,600 m, 30 NM is 55,560 m and 10
					// NM is 18,520 m.
					NearbyWeatherRadius = new Distance(50.0f, DistanceUnit.NauticalMiles);
					NearbyNotamsRadius = new Distance(50.0f, DistanceUnit.NauticalMiles);
					WeatherRouteBriefWidth = new Distance(30.0f, DistanceUnit.NauticalMiles);
					NotamRouteBriefWidth = new Distance(10.0f, DistanceUnit.NauticalMiles);
					goto case 22;
				case 22:
					OrbatAwesMode = true;
					goto case 24;
				case 24:
					// Every stored version that reaches this step also falls through to case 59,
					// which replaces the list, so this assignment does not outlast the migration.
					ActiveSearchableItems = new List<int> { (int)SearchFilterType.Airfield, (int)SearchFilterType.Waypoint,
						(int)SearchFilterType.NavAid, (int)SearchFilterType.GradRing, (int)SearchFilterType.POI,
						(int)SearchFilterType.MOP, (int)SearchFilterType.Feature};
					goto case 25;
				case 25:
					// Columns 1 to 8 are all enabled.
					ActiveRouteBriefingLegColumns = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8 };
					goto case 26;
				case 26:
				    // The same list plus Geofence for the Military product; case 59 later replaces
				    // it as well.
				    if (ApplicationMode.Product == Garvelin.Core.Product.Military)
				    {
                        ActiveSearchableItems = new List<int> { (int)SearchFilterType.Airfield, (int)SearchFilterType.Waypoint,
						    (int)SearchFilterType.NavAid, (int)SearchFilterType.GradRing, (int)SearchFilterType.POI,
						    (int)SearchFilterType.MOP, (int)SearchFilterType.Feature, (int)SearchFilterType.Geofence};
				    }
					goto case 27;
				case 27:
					PromptForAlias = false;
					FadeBetweenTileSets = true;
					goto case 28;
				// Stacked labels share one body: stored versions 28 and 29 both start here, and
				// likewise 30 and 31, and 32 to 35, below.
				case 28:
				case 29:
					ShowUserLabels = true;
					goto case 30;
				case 30:
				case 31:
					WebFeedEnabled1 = false;
					WebFeedEnabled2 = false;
					goto case 32;
				case 32:
				case 33:
				case 34:
				case 35:
					// The min level setter clamps values below 7 up to 7, so 9 passes unchanged;
					// the max level setter has no clamp.
					ObstructionMinRenderLevel = 9;
					ObstructionMaxRenderLevel = 19;
					goto case 36;
				case 36:
					WebVideoFeedUrl = "http://www.vendor.example";
					goto case 37;
				case 37:
					// Seeds the home airfield name and coordinates and the bullseye defaults in
					// one step.
					SettingsHomeAirField = "EGUD Abingdon";
					HomeAirfieldLat = 51.671803f;
					HomeAirfieldLon = -1.287219f;
					ShowBullseye = false;
					ShowBullseyeLabel = true;
					BullseyeName = "Oxford";
					BullseyeDiameter = 20;
					BullseyeLocationLat = 51.751537f;
					BullseyeLocationLon = -1.257222f;

					BullseyeNumCircles = 5;
					BullseyeSectorAngle = 45;
					// The hex constant exceeds int.MaxValue, so unchecked is needed for the cast
					// to compile; the value wraps to a negative int.
					BullseyeColor = unchecked((int)0xff000000);
					goto case 38;
				case 38:
					SettingsDashboardTiles = "User Account,Settings,Home Airfield,Weather:,Nearby NOTAMs,Logged Flights,Charts & Reminders,Manual & Tutorials";

					RulerMeasureLocation = "Middle";
					PrintFormat = "Image";
					PrintLayoutOn = false;
					// AppleDeviceType always returns Pad, so this stores the dashboard tab.
					RHDStartupTab = AppleDeviceType == DeviceClassification.Pad ? "Dashboard" : "Map View";
					goto case 39;
				case 39:
					TimeOnTarget = false;
					goto case 40;
				case 40:
					SendWaypointsToIridium = false;
					goto case 41;
				case 41:
					UseTimeForRouteLegDataLabels = false;
					RouteTransparency = 0.85f;
					ShowPitchMapTitle = true;
					goto case 42;
				case 42:
					ShowPitchMapAnnotations = true;
					ShowAircraftOrVehicleImageIcon = true;
					goto case 43;
				case 43:
					PitchMapDragPoint = Core.PitchMapDragPoint.DisplayDatum;
					goto case 44;
				case 44:
					// Replaces the print format set by case 38 for every version that passed
					// through that step.
					PrintFormat = "PDF";
					goto case 45;
				case 45:
					WaypointEntryCoordiateFormat = 0;
					// 10 NM, 20 NM and 1000 ft are stored as 18,520 m, 37,040 m and 304.8 m.
					MSASearchRadius = new Distance(10.0f, DistanceUnit.NauticalMiles);
					MSAEnrouteCheckWidth = new Distance(20.0f, DistanceUnit.NauticalMiles);
					// 1000 ft passes the setter's guard, which ignores any value below 999.9999
					// ft.
					MSASafetyNetAllowance = new Distance(1000.0f, DistanceUnit.Feet);
					BullseyeLineThickness = 5;
					BullseyeUseDashedLine = false;
					goto case 46;
				case 46:
					// IsMosaic also requires the Military product, so a MOSAIC scope under another
					// product still shows inactive users.
					if (IsMosaic)
					{
						ShowInactiveUsers = false;
					}
					else
					{
						ShowInactiveUsers = true;
					}
					goto case 47;
				case 47:
					// CubicMode forces a single left tab and the MOSAIC scope. The AppScope setter
					// then applies the MOSAIC preset, and cases 50 and 55 below see the new scope.
					if (CubicMode)
					{
						ActiveLeftSideTabs = new List<int> { (int) ActiveLeftSideTab.VehicleRelativeHeadsUpDisplay, };
						AppScope = AppScope.MOSAIC;
					}
					else if (Product == Product.Civil)
					{
						ActiveLeftSideTabs = new List<int>
						{
							(int) ActiveLeftSideTab.MapAppsSettings,
							(int) ActiveLeftSideTab.MapLayersSettings,
							(int) ActiveLeftSideTab.RouteLayerSettings,
							(int) ActiveLeftSideTab.RouteTimingsSettings,
							(int) ActiveLeftSideTab.FlightLogData
						};
					}
					goto case 48;
				case 48:
					TotDeltaIsTime = true;
					goto case 49;
				case 49:

					// Replaced by case 57 for every version that reaches this step.
					NotamUpdaterUrl = "http://update.vendor.example";
					NotamUpdaterPort = "49651";
					goto case 50;
				case 50:
					// Checks the scope as it stands after case 47, including a change made there
					// by CubicMode.
					if (AppScope == AppScope.MOSAIC)
					{
						Magnetic = true;
						OffsetWaypointsWhileDragging = true;
						RedrawVectorImageWhileScrolling = true;
					}
					goto case 51;
				case 51:
					ShowSearchHistory = true;
					NumSearchHistory = 2;
					goto case 52;
				case 52:
					ShowSslServers = true;

					goto case 53;
				case 53:
					DisableScrollingWhileTracking = false;

					goto case 54;
				case 54:
					ThalesUrl = "http://203.0.113.20";
					ThalesPort = "8080";

					goto case 55;
				case 55:
					// Hides scope selection for either military scope. The MOSAIC block below sets
					// most of the same values as UpdateSettingsForMosaic, but without going
					// through the AppScope setter.
					if (IsAcans || IsMosaic)
					{
						HideAppScopeSelection = true;
					}

					if (IsMosaic)
					{
						// Goes through the AdvancedSettingsPassword setter, which stores the value
						// encrypted.
						AdvancedSettingsPassword = "<advanced-settings-password>";
						PromptForAlias = true;
						HidePointsOfInterest = false;
						DrawMovingPOI30minPredictionLine = false;
						ShowMapAnnotations = true;
						HideDocumentsOnMap = false;
						ShowVectorLabels = false;
						ShowWaypointLabelsOnMap = true;
						ToggleFullScreenAfterXSeconds = false;
						TrackUpMode = false;
						HideScale = true;
						HideVehiclePredictionLine = true;
						TrackedPeerTrailPoints = 0;
						ShowMapCoordinatesOnDataBar = true;
						DataBarShowMode = DatabarShowMode.AlwaysHide;
						RememberLastChecklistPosition = true;
						MissionTimerLocalTime = true;
						SyncFlightlogs = true;
						TrackLocationWhileInBackground = true;
					}
					goto case 56;
				case 56:
					GoogleMapAvoidFerries = true;
					goto case 57;
				case 57:
					// Final NOTAM updater endpoint from migration; ReloadNetworkSettings still
					// replaces the URL when NetworkSettings.Current supplies a non-blank one.
					NotamUpdaterUrl = "https://update.vendor.example";
					NotamUpdaterPort = "443";
					goto case 58;
				case 58:
					NotamsUpdatePeriod = 30;
					goto case 59;
				case 59:
                    // The last assignment of the searchable list in the chain, so every migrated
                    // install ends with this list: the Military product adds Geofence, and both
                    // branches add UserData.
                    if (ApplicationMode.Product == Garvelin.Core.Product.Military)
                    {
                        ActiveSearchableItems = new List<int> { (int) SearchFilterType.Airfield, (int) SearchFilterType.Waypoint,
						    (int)SearchFilterType.NavAid, (int)SearchFilterType.GradRing, (int)SearchFilterType.POI,
						    (int)SearchFilterType.MOP, (int)SearchFilterType.Feature, (int)SearchFilterType.Geofence, (int)SearchFilterType.UserData };
                    }
                    else
                    {
                        ActiveSearchableItems = new List<int> { (int)SearchFilterType.Airfield, (int)SearchFilterType.Waypoint,
						    (int)SearchFilterType.NavAid, (int)SearchFilterType.GradRing, (int)SearchFilterType.POI,
						    (int)SearchFilterType.MOP, (int)SearchFilterType.Feature, (int)SearchFilterType.UserData };
                    }
					goto case 60;
			    case 60:
			        EnableAdvancedRoutePlanning = true;
                    goto case 61;
			    case 61:
                    // Undoes the track-up default from case 11.
                    TrackUpMode = false;
			        goto case 62;
			    case 62:
			    case 63:
                    // Goes through the AirTrafficMode setter, so AirTrafficModeChanged fires
                    // during migration.
                    AirTrafficMode = false;
                    AirTrafficAltitudeFilter = 1000;
                    UseAirTrafficGps = false;
			        goto case 64;
			    case 64:
			        UseNewNotamParser = false;
			        goto case 65;
                case 65:
                    // Reverses case 27, which had turned alias prompting off.
                    PromptForAlias = true;
                    goto case 66;
                case 66:
                    NotamsShowAtZoomLevel = 5;
                    goto case 67;
                case 67:
                    EnableAwesFeed = true;
                    goto case 68;
                case 68:
                    IsEventsHotkeysEnabled = true;
                    goto case 69;
                case 69:
                    // Last step; the break ends the chain.
                    NotamsHideAtZoomLevel = 12;
                    break;
              }
            // Runs after any migration and whenever the stored version is not 70; once the version
            // reads 70, later launches skip this block.
            if (SettingsVersion != 70)
            {
                // Not persisted, so it is true only for the launch that performed the migration.
                IsFirstRunOfNewVersion = true;
                SettingsVersion = 70;
                // The launch counter restarts for the new version.
                LaunchCount = 0;
            }

		    var originalActiveLeftSideTabsCount = ActiveLeftSideTabs.Count;

		    // Counts the tabs that are not the range circle settings tab. If that count equals the
		    // total, no such tab is active and the range circle is switched off; for example, tabs
		    // {A, B} with neither being RangeCircleSettings give 2 == 2. This runs on every
		    // launch, not only after a migration.
		    var newLeftSideTabs = 0;
		    foreach (int leftSideTab in ActiveLeftSideTabs)
		    {
		        if (leftSideTab != (int)ActiveLeftSideTab.RangeCircleSettings)
		            newLeftSideTabs++;
		    }

		    if (ActiveLeftSideTabs.Count == newLeftSideTabs)
                ShowRangeCircleOnMap = false;
            
			// Set on every launch and never persisted.
			XPlanePort = 49000;
			// Runs last, so network values copied from NetworkSettings.Current replace any
			// endpoints the migration wrote.
			ReloadNetworkSettings();
		}

        /// <summary>
        /// Copies endpoints and ports from NetworkSettings.Current into the persisted settings,
        /// lowercasing the three host strings, then logs the result. Setup calls it on every
        /// launch, and since it is public it can be called again to pick up changed network
        /// settings.
        /// </summary>
        public static void ReloadNetworkSettings()
        {
            // ToLower runs on the source value, so a null IP, URL or hostname from
            // NetworkSettings.Current throws NullReferenceException here, before the ports are
            // copied.
            LiveServicesServerIp = NetworkSettings.Current.LiveServicesIpOrDomain.ToLower();
            LiveServicesServerUrl = NetworkSettings.Current.LiveServicesServerUrl.ToLower();
            VideoServerHostname = NetworkSettings.Current.VideoServerHostname.ToLower();
            MapAnnotationsPort = NetworkSettings.Current.MapAnnotationsPort;
            AnnotationsPort = NetworkSettings.Current.AnnotationPort;
            PeerTrackingPort = NetworkSettings.Current.PeerTrackingPort;
            AwesPort = NetworkSettings.Current.AwesPort;

            // A blank NotamUpdateUrl keeps the stored updater URL instead of clearing it; the
            // updater port is not touched here.
            if (!string.IsNullOrWhiteSpace(NetworkSettings.Current.NotamUpdateUrl))
            {
                NotamUpdaterUrl = NetworkSettings.Current.NotamUpdateUrl;
            }
            // UseSsl follows NetworkSettings.Current.Ssl on each reload.
            UseSsl = NetworkSettings.Current.Ssl;

            Logging.Instance.LogInformation(
                $"ReloadNetworkSettings ip: {LiveServicesServerIp} url: {LiveServicesServerUrl} video:{VideoServerHostname} ssl:{UseSsl}");

            Logging.Instance.LogInformation($"ReloadNetworkSettings ports: {PeerTrackingPort} {AnnotationsPort} {MapAnnotationsPort} {AwesPort}");
        }

		/// <summary>
		/// MOSAIC preset applied by the AppScope setter. Each assignment goes through its
		/// persisting setter, so the preset overwrites the user's choices for all these settings.
		/// It differs from the ACANS preset in inactive users, vector redraw, the advanced
		/// password, alias prompting, scale, trail points and data bar mode, and it also turns air
		/// traffic mode off.
		/// </summary>
		public static void UpdateSettingsForMosaic()
		{
			ShowInactiveUsers = false;
			Magnetic = true;
			OffsetWaypointsWhileDragging = true;
			RedrawVectorImageWhileScrolling = true;
			// Goes through the password setter, which stores it encrypted.
			AdvancedSettingsPassword = "<advanced-settings-password>";
			PromptForAlias = true;
			HidePointsOfInterest = false;
			DrawMovingPOI30minPredictionLine = false;
			ShowMapAnnotations = true;
			HideDocumentsOnMap = false;
			ShowVectorLabels = false;
			ShowWaypointLabelsOnMap = true;
			ToggleFullScreenAfterXSeconds = false;
			TrackUpMode = false;
			HideScale = true;
			HideVehiclePredictionLine = true;
			// Zero trail points, where the ACANS preset uses 7.
			TrackedPeerTrailPoints = 0;
			ShowMapCoordinatesOnDataBar = true;
			DataBarShowMode = DatabarShowMode.AlwaysHide;
			RememberLastChecklistPosition = true;
			MissionTimerLocalTime = true;
			SyncFlightlogs = true;
            TrackLocationWhileInBackground = true;
            // Its setter raises AirTrafficModeChanged, which the ACANS preset never does.
            AirTrafficMode = false;
        }

		/// <summary>
		/// ACANS preset applied by the AppScope setter, and through that setter by Setup case 1.
		/// </summary>
		public static void UpdateSettingsForACANS()
		{
			ShowInactiveUsers = true;
			Magnetic = true;
			OffsetWaypointsWhileDragging = true;
			RedrawVectorImageWhileScrolling = false;
			// A null password makes the setter remove the stored key rather than store empty text.
			AdvancedSettingsPassword = null;
			PromptForAlias = false;
			HidePointsOfInterest = false;
			DrawMovingPOI30minPredictionLine = false;
			ShowMapAnnotations = true;
			HideDocumentsOnMap = false;
			ShowVectorLabels = false;
			ShowWaypointLabelsOnMap = true;
			ToggleFullScreenAfterXSeconds = false;
			TrackUpMode = false;
			HideScale = false;
			HideVehiclePredictionLine = true;
			TrackedPeerTrailPoints = 7;
			ShowMapCoordinatesOnDataBar = true;
			DataBarShowMode = DatabarShowMode.AlwaysShow;
			RememberLastChecklistPosition = true;
			MissionTimerLocalTime = true;
			SyncFlightlogs = true;
            TrackLocationWhileInBackground = true;
        }

        /// <summary>
        /// Set only by Setup when the stored version was not 70; not persisted.
        /// </summary>
        public static bool IsFirstRunOfNewVersion { get; private set; }

		/// <summary>
		/// Deletes the vector and style files when this install began the launch below settings
		/// version 12 and DevelopmentMode is off. It uses InitialRunSettingsVersion, so it still
		/// sees the pre-migration version after Setup has stored 70. Any exception, such as a
		/// missing directory, is logged and ends the deletion early, leaving the remaining files in
		/// place.
		/// </summary>
		public static void DeleteVectorFiles()
		{
			try
			{
				if (InitialRunSettingsVersion < 12 && !DevelopmentMode)
				{
					// All .vector files go first, then the .style.xml files; a failure while
					// deleting vectors means no style file is deleted.
					foreach (string f in Directory.GetFiles(SystemSettings.Current.VectorDataDirectory, "*.vector"))
					{
						File.Delete(f);
					}

					foreach (string f in Directory.GetFiles(SystemSettings.Current.VectorDataDirectory, "*.style.xml"))
					{
						File.Delete(f);
					}
				}
			}
			catch (Exception e)
			{
				// The error is logged and swallowed, so callers get no signal that files were left
				// behind.
				Logging.Instance.LogError("SettingsManager.DeleteVectorFiles()", e);
			}
		}

        /// <summary>
        /// A plain field, not persisted, separate from the stored DeveloperMode flag; it is false
        /// at each launch until code sets it.
        /// </summary>
        public static bool DevelopmentMode;
        private const string SETTINGS_VERSION = "SETTINGS_VERSION";
        /// <summary>
        /// Builds a new tuple on each access; the version it returns is fixed in code.
        /// </summary>
        public static Tuple<int, int, int> AppVersion => new Tuple<int, int, int>(1, 0, 0);

		/// <summary>
		/// Splits newline-separated text and drops empty entries, so "1\n2\n" yields two items;
		/// null or empty input gives an empty array.
		/// </summary>
		public static string[] StringArrayFromLinedText(string str)
		{
			if (string.IsNullOrEmpty(str))
				return new string[0];
			return str.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Writes each item followed by a newline, so {1, 2} becomes "1\n2\n";
		/// StringArrayFromLinedText drops the empty tail when reading it back. An empty collection
		/// gives an empty string, which the list getters read back as an empty list.
		/// </summary>
		public static string LinedTextToStringCollection(ICollection<string> collection)
		{
			StringBuilder b = new StringBuilder();
			foreach (string s in collection)
			{
				b.Append(s);
				b.Append("\n");
			}
			return b.ToString();
		}

		/// <summary>
		/// Encrypts with SimpleEncyption before storing; read it back with GetStringEncrypted for
		/// the same key.
		/// </summary>
		public static void SetStringEncrypted(string key, string text)
		{
			SetString(key, SimpleEncyption.Encrypt(text));
		}

		public static string GetStringEncrypted(string key)
		{
			return SimpleEncyption.Decrypt(GetString(key));
		}

		public static void SetString(string key, string text)
		{
			// The argument order is value first, key second.
			Settings.SetString(text, key);
			// Every Set helper synchronizes right after writing, so each property assignment costs
			// one store write and one synchronize.
			Settings.Synchronize();			
		}

		/// <summary>
		/// Callers in this class treat a null or empty result as not set.
		/// </summary>
		public static string GetString(string key)
		{
			return (string)Settings[key];
		}

	    /// <summary>
	    /// Date-only format. AssumeUniversal reads the digits as UTC, and ParseExact then returns
	    /// the value converted to local time.
	    /// </summary>
	    private static DateTime StringToDate(string dateString)
		{
			return DateTime.ParseExact(dateString, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
		}
		/// <summary>
		/// The same UTC-then-local conversion for the 14-digit date-and-time format.
		/// </summary>
		private static DateTime StringToDateTime(string dateString)
		{
			return DateTime.ParseExact(dateString, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
		}

		private static string DateToString(DateTime date)
		{
			// Formats the date part as given, without converting to UTC first, unlike
			// DateTimeToString.
			return date.ToString("yyyyMMdd");
		}

		private static string DateTimeToString(DateTime date)
		{
			// Converts to UTC before formatting, which matches the AssumeUniversal read in
			// StringToDateTime, so a round trip returns the same instant as local time.
			return date.ToUniversalTime().ToString("yyyyMMddHHmmss");
		}

		/// <summary>
		/// Stores only the date part in the 8-digit format; read it back with GetDate or
		/// GetDateOrDateTime.
		/// </summary>
		public static void SaveDate(string key, DateTime date)
		{
			SetString(key, DateToString(date));
		}
		public static void SetDateTime(string key, DateTime date)
		{
			SetString(key, DateTimeToString(date));
		}

		/// <summary>
		/// Chooses the parser by length: an 8-character value is read as a date, and any other
		/// non-empty value as a full date and time. A malformed value throws from ParseExact; a
		/// missing or empty one gives DateTime.MinValue.
		/// </summary>
		public static DateTime GetDateOrDateTime(string key)
		{
			var val = GetString(key);
			if (!string.IsNullOrEmpty(val))
			{
				if (val.Length == 8)
					return StringToDate(val);
				return StringToDateTime(val);
				
			}
			return DateTime.MinValue;
		}

		/// <summary>
		/// Lenient date reader: a value that fails to parse is logged and reported as
		/// DateTime.MinValue instead of throwing, the same result as a missing key.
		/// </summary>
		public static DateTime GetDate(string key)
		{
			var val = GetString(key);
			DateTime date = DateTime.MinValue;
			if (!string.IsNullOrEmpty(val))
			{
				try
				{
					date = StringToDate(val);
				}
				catch (Exception e)
				{
					Logging.Instance.LogInformation(string.Format(" **** Failed to parse date from {0}", val));
					Logging.Instance.LogError("Exception: ", e);
					date = DateTime.MinValue;
				}
			}
			else
				return DateTime.MinValue;

			return date;
		}

		/// <summary>
		/// Strict reader: a malformed non-empty value throws from ParseExact. The static
		/// constructor calls this for the departure and arrival times, so a bad stored value there
		/// stops the class from initializing.
		/// </summary>
		public static DateTime GetDateTime(string key)
		{
			var val = GetString(key);
			if (!string.IsNullOrEmpty(val))
				return StringToDateTime(val);
			return DateTime.MinValue;
		}

		/// <summary>
		/// No default handling here; for an absent key, the result is whatever the store returns.
		/// </summary>
		public static bool GetBoolean(string key)
		{
			return Settings.BoolForKey(key); 
		}

		public static void SetBoolean(string key, bool val)
		{
            Settings.SetBool(val, key);
			Settings.Synchronize();
		}

		public static int GetInt(string key)
		{
			return Settings.IntForKey(key);
		}

		public static void SetInt(string key, int val)
		{
			Settings.SetInt(val, key);
			Settings.Synchronize();
		}

		public static float GetFloat(string key)
		{
			return Settings.FloatForKey(key);
		}

		public static void SetFloat(string key, float val)
		{
			Settings.SetFloat(val, key);
			Settings.Synchronize();
		}

		/// <summary>
		/// Removes the key and synchronizes; the password, web feed and bullseye setters use this
		/// when given null or empty text.
		/// </summary>
		public static void RemoveSetting(string key)
		{
			Settings.RemoveObject(key);
			Settings.Synchronize();
		}

		#endregion

		#region Common Methods

		/// <summary>
		/// Read through to the store on every access rather than cached, so Setup's writes are seen
		/// at once.
		/// </summary>
		public static int SettingsVersion
		{
			get
			{
				return GetInt(SETTINGS_VERSION);
			}
			set
			{
				SetInt(SETTINGS_VERSION, value);
			}
		}

		private const string SETTINGS_OBSTRUCTION_MIN_RENDER_LEVEL = "SETTINGS_OBSTRUCTION_MIN_RENDER_LEVEL";

		/// <summary>
		/// Values below 7 are stored as 7, so 5 is saved as 7; higher values pass unchanged.
		/// </summary>
		public static int ObstructionMinRenderLevel
		{
			get { return GetInt(SETTINGS_OBSTRUCTION_MIN_RENDER_LEVEL); }
			set { SetInt(SETTINGS_OBSTRUCTION_MIN_RENDER_LEVEL, value < 7 ? 7 : value); }
		}

		private const string SETTINGS_OBSTRUCTION_MAX_RENDER_LEVEL = "SETTINGS_OBSTRUCTION_MAX_RENDER_LEVEL";

		public static int ObstructionMaxRenderLevel
		{
			get { return GetInt(SETTINGS_OBSTRUCTION_MAX_RENDER_LEVEL); }
			set { SetInt(SETTINGS_OBSTRUCTION_MAX_RENDER_LEVEL, value); }
		}

		/// <summary>
		/// Receives the new value after it is stored.
		/// </summary>
		public static event Action<DateTime> NotamsUpdatedDateChanged;

		private const string NOTAMS_UPDATED_DATE = "NOTAMS_UPDATED_DATE";
		/// <summary>
		/// Reads accept either stored format through GetDateOrDateTime; writes always use the full
		/// date-and-time format converted to UTC.
		/// </summary>
		public static DateTime NotamsUpdatedDate
		{
			get
			{
				return GetDateOrDateTime(NOTAMS_UPDATED_DATE);
			}
			set
			{
				SetDateTime(NOTAMS_UPDATED_DATE, value);
                NotamsUpdatedDateChanged?.Invoke(value);
			}
		}

        private const string UPDATE_NOTAMS_AUTOMATICALLY = "UPDATE_NOTAMS_AUTOMATICALLY";
        /// <summary>
        /// A public cache field; writing it directly changes what the getter returns without
        /// persisting anything.
        /// </summary>
        public static bool s_updateNotamsAutomatically;

        public static bool UpdateNotamsAutomatically
		{
			get
			{
				return s_updateNotamsAutomatically;
			}
			set
			{
				// The assignment expression updates the cache and passes the same value to the
				// store in one statement; many setters below use the same form.
				SetBoolean(UPDATE_NOTAMS_AUTOMATICALLY, s_updateNotamsAutomatically = value);
			}
		}

        private const string NOTAMS_UPDATE_PERIOD = "NOTAMS_UPDATE_PERIOD";
        public static int s_notamsUpdatePeriod;
	    /// <summary>
	    /// Setup case 58 seeds 30.
	    /// </summary>
	    public static int NotamsUpdatePeriod
	    {
	        get { return s_notamsUpdatePeriod; }
	        set { SetInt(NOTAMS_UPDATE_PERIOD, s_notamsUpdatePeriod = value); }
	    }

	    private const string NOTAMS_SHOW_AT_ZOOM_LEVEL = "NOTAMS_SHOW_AT_ZOOM_LEVEL";
	    public static int s_notamsShowAtZoomLevel;
	    /// <summary>
	    /// Setup seeds show-at zoom 5 in case 66 and hide-at zoom 12 in case 69.
	    /// </summary>
	    public static int NotamsShowAtZoomLevel
	    {
	        get { return s_notamsShowAtZoomLevel; }
	        set { SetInt(NOTAMS_SHOW_AT_ZOOM_LEVEL, s_notamsShowAtZoomLevel = value); }
	    }

	    private const string NOTAMS_HIDE_AT_ZOOM_LEVEL = "NOTAMS_HIDE_AT_ZOOM_LEVEL";
	    public static int s_notamsHideAtZoomLevel;
	    public static int NotamsHideAtZoomLevel
	    {
	        get { return s_notamsHideAtZoomLevel; }
            set { SetInt(NOTAMS_HIDE_AT_ZOOM_LEVEL, s_notamsHideAtZoomLevel = value); }
	    }

        private const string HIDE_STATUS_BAR = "HIDE_STATUS_BAR";
        /// <summary>
        /// Read through to the store each time. The setter writes and raises StatusBarHidden only
        /// when the value differs from the stored one, so setting the same value twice raises no
        /// event.
        /// </summary>
        public static bool HideStatusBar
        {
            get
            {
                return GetBoolean(HIDE_STATUS_BAR);
            }
            set
            {
                if (HideStatusBar != value)
                {
                    SetBoolean(HIDE_STATUS_BAR, value);
                    StatusBarHidden?.Invoke(typeof(SettingsManager), new EventArgs<bool>(value));
                }
            }
        }

        public static event EventHandler<EventArgs<bool>> StatusBarHidden;

		/// <summary>
		/// Delegates to ApplicationMode.Product and is not stored here.
		/// </summary>
		public static Product Product
		{
			get
			{
				return ApplicationMode.Product;
			}
		}

		public const string SCOPE = "SCOPE";
		public static AppScope s_scope;

		/// <summary>
		/// Persists the scope, then applies the matching preset, so assigning MOSAIC or ACANS
		/// overwrites over twenty other settings; any other scope value is only stored.
		/// </summary>
		public static AppScope AppScope 
		{
			get
			{
				return s_scope;
			}

			set
			{
				s_scope = value;
				SetInt(SCOPE, (int)value);
				// The switch runs even when the scope is unchanged, so reassigning the current
				// scope rewrites its preset.
				switch (s_scope)
				{
                    case AppScope.MOSAIC:
						UpdateSettingsForMosaic();
						break;
					case AppScope.ACANS:
						UpdateSettingsForACANS();
						break;
				}
			}
		}

		/// <summary>
		/// Derived from the runtime ThunderCloudSuperuser flag, which is not persisted.
		/// </summary>
		public static UserType UserType
		{
			get
			{
                if (!ThunderCloudSuperuser)
                {
                    return UserType.NormalUser;
                }
                return UserType.SuperUser;
			}
		}

		/// <summary>
		/// Display name by product. For Military and MissionControl the name follows AppScope,
		/// falling back to "Garvelin".
		/// </summary>
		public static string AppName
		{
			get
			{
                switch (Product)
                {                    
                    case Product.Civil: return "RunwayHD";
				    case Product.Military:
						// Reads the cached scope, so a change through the AppScope setter shows in
						// the name at once.
						switch (SettingsManager.AppScope)
						{
							case AppScope.MOSAIC: return "MOSAIC";
							case AppScope.ACANS: return "ACANS";
						}
						return "Garvelin";
                    case Product.Aware: return "Aware";
                    case Product.MissionControl:
						switch (SettingsManager.AppScope)
						{
                            case AppScope.MOSAIC: return "MOSAIC";
                            case AppScope.ACANS: return "ACANS";
						}
						return "Garvelin";
                    case Product.FastPlan: return "Fast Plan";
                    default: return "Garvelin";
                }
			}
		}


		/// <summary>
		/// Raised with the new WindScope boxed as the sender and empty args.
		/// </summary>
		public static event EventHandler WindSettingChanged;
		public const string WSCOPE = "WSCOPE";
		public static WindScope w_scope;
		/// <summary>
		/// Persisted as its int value; the setter raises WindSettingChanged on every assignment,
		/// changed or not.
		/// </summary>
		public static WindScope WindScope
		{
			get
			{
				return w_scope;
			}

			set
			{
				w_scope = value;
				SetInt(WSCOPE, (int)value);

				if (WindSettingChanged != null)
					WindSettingChanged(w_scope, EventArgs.Empty);
			}
		}

        /// <summary>
        /// Runtime-only; not stored.
        /// </summary>
        public static bool IsFullScreen { get; set; }

        private const string SHOW_RUBBER_BAND = "SHOW_RUBBER_BAND";
        private static bool _showRubberBand;
        /// <summary>
        /// Like most cached properties below, the getter returns the field loaded in the static
        /// constructor, and the setter updates the field and the store together.
        /// </summary>
        public static bool ShowRubberBand
        {
            get { return _showRubberBand; }
            set
            {
                _showRubberBand = value;
                SetBoolean(SHOW_RUBBER_BAND, value);
            }
        }
        
        private const string RUBBER_BAND_POINTS_TO_END_OF_ROUTE = "RUBBER_BAND_POINTS_TO_END_OF_ROUTE";
        private static bool _rubberBandPointsToEndOfRoute;
        public static bool RubberBandPointsToEndOfRoute
        {
            get { return _rubberBandPointsToEndOfRoute; }
            set
            {
                _rubberBandPointsToEndOfRoute = value;
                SetBoolean(RUBBER_BAND_POINTS_TO_END_OF_ROUTE, value);                
            }
        }

        /// <summary>
        /// Prefix for per-chart keys. The key holds the disabled flag, so the stored value is the
        /// inverse of the enabled state.
        /// </summary>
        private const string CHART_DISABLED = "_CHART_DISABLED_";

        /// <summary>
        /// Inverts the stored disabled flag; a stored false for a chart reads as enabled.
        /// </summary>
        public static bool GetChartEnabled(string chartName)
        {
            return !GetBoolean(CHART_DISABLED + chartName);
        }

        /// <summary>
        /// Stores !enabled under the prefixed chart name, matching GetChartEnabled.
        /// </summary>
        public static void SetChartEnabled(string chartName, bool enabled)
        {
            SetBoolean(CHART_DISABLED + chartName, !enabled);
        }

        private const string MAXIMISE_MAP_IN_FRONT_OF_CURRENT_LOCATION_MULTIPLIER = "MAXIMISE_MAP_IN_FRONT_OF_CURRENT_LOCATION_MULTIPLIER";
        private static float s_maximiseMapInFrontOfCurrentLocationMultiplier;
        /// <summary>
        /// Setup case 12 seeds 0.2.
        /// </summary>
        public static float MaximiseMapInFrontOfCurrentLocationMultiplier
        {
            get { return s_maximiseMapInFrontOfCurrentLocationMultiplier; }
            set
            {
                s_maximiseMapInFrontOfCurrentLocationMultiplier = value;
                SetFloat(MAXIMISE_MAP_IN_FRONT_OF_CURRENT_LOCATION_MULTIPLIER, value);
            }
        }

        private const string SHOW_WEATHER_ON_MAP = "SHOW_WEATHER_ON_MAP";
        private static bool s_showWeatherOnMap;

        /// <summary>
        /// Raised with a null sender after the new value is stored.
        /// </summary>
        public static event EventHandler<EventArgs<bool>> ShowWeatherSettingChanged;

        public static bool ShowWeatherOnMap
        {
            get
            {
                return s_showWeatherOnMap;
            }
            set
            {
                s_showWeatherOnMap = value;
                SetBoolean(SHOW_WEATHER_ON_MAP, value);
                ShowWeatherSettingChanged?.Invoke(null, new EventArgs<bool>(value));
            }
        }

        private const string SHOW_RAINRADAR_ON_MAP = "SHOW_RAINRADAR_ON_MAP";
        private static bool s_showRainradarOnMap;

        /// <summary>
        /// Shared by ShowRainradarOnMap and UseRainRadarTiles.
        /// </summary>
        public static event EventHandler<EventArgs<bool>> ShowRainRadarSettingChanged;

	    public static bool ShowRainradarOnMap
	    {
	        get { return s_showRainradarOnMap; }
	        set
	        {
                s_showRainradarOnMap = value;
                SetBoolean(SHOW_RAINRADAR_ON_MAP, value);
                ShowRainRadarSettingChanged?.Invoke(null, new EventArgs<bool>(value));
	        }
	    }

        private const string SHOW_AIRFIELD_WEATHER_ON_MAP = "SHOW_AIRFIELD_WEATHER_ON_MAP";
        private static bool s_showAirfieldWeatherOnMap;
        public static bool ShowAirfieldWeatherOnMap
        {
            get
            {
                return s_showAirfieldWeatherOnMap;
            }
            set
            {
                s_showAirfieldWeatherOnMap = value;
                SetBoolean(SHOW_AIRFIELD_WEATHER_ON_MAP, value);
            }
        }
        private const string SHOW_WIND_WITH_WEATHER = "SHOW_WIND_WITH_WEATHER";
        private static bool s_showWindWithWeather;
        public static bool ShowWindWithWeather
        {
            get
            {
                return s_showWindWithWeather;
            }
            set
            {
                s_showWindWithWeather = value;
                SetBoolean(SHOW_WIND_WITH_WEATHER, value);
            }
        }

		/// <summary>
		/// Fixed to false; no stored key backs it.
		/// </summary>
		public static bool ShowPrecipitableWater
		{
			get 
			{
				return false;
			}
		}

		/// <summary>
		/// Comes from ApplicationSettings.Current, not from this store.
		/// </summary>
		public static Distance DefaultWaypointAltitude
		{
			get
			{
			    return ApplicationSettings.Current.DefaultRouteWaypointAltitude;
			}
		}

        private const string DISABLE_INTERNET_REQUESTS = "DISABLE_INTERNET_REQUESTS";
        private static bool s_disableInternetRequests;
        public static bool DisableInternetRequests
        {
            get
            {
                return s_disableInternetRequests;
            }
            set
            {
                s_disableInternetRequests = value;
                SetBoolean(DISABLE_INTERNET_REQUESTS, value);
            }
        }

        /// <summary>
        /// Compile-time constants, so callers get the values baked in.
        /// </summary>
        public const bool USE_SECURE_CONNECTION = true;

	    public const bool EnableRetinaMode = true;

        private const string THUNDERCLOUD_USERNAME = "THUNDERCLOUD_USERNAME";
		/// <summary>
		/// Read through to the store. The setter clears ThunderCloudUserValidated when the username
		/// differs from the stored one, so a changed user must be validated again.
		/// </summary>
		public static string ThunderCloudUsername
		{
			get
			{
				return GetString(THUNDERCLOUD_USERNAME);
			}
			set
			{
				if (ThunderCloudUsername != value)
				{
					ThunderCloudUserValidated = false;
				}

				SetString(THUNDERCLOUD_USERNAME, value);
			}
		}

        private const string THUNDERCLOUD_PASSWORD = "THUNDERCLOUD_PASSWORD";
        [Obsolete("Will be removed soon. This is moving into Garvelin.Components.Authentication.IBasicCredentialsStorage.")]
        public static string ThunderCloudPassword
        {
            // Stored encrypted; the getter decrypts on each read.
            get
            {
                return SimpleEncyption.Decrypt(GetString(THUNDERCLOUD_PASSWORD));
            }
            set
            {
                // Compares against the decrypted stored value, so a changed password clears the
                // validated flag just as a changed username does.
                if (ThunderCloudPassword != value)
                {
                    ThunderCloudUserValidated = false;
                }

                SetString(THUNDERCLOUD_PASSWORD, SimpleEncyption.Encrypt(value));
            }
        }

        private const string THUNDERCLOUD_USER_PI_ACTIVE = "THUNDERCLOUD_USER_PI_ACTIVE";
        /// <summary>
        /// Whether the user's protected identity (PI) is on, as the server last reported it.
        /// </summary>
        public static bool ThunderCloudUserPiActive
        {
            get { return GetBoolean(THUNDERCLOUD_USER_PI_ACTIVE); }
            set { SetBoolean(THUNDERCLOUD_USER_PI_ACTIVE, value); }
        }

        private const string THUNDERCLOUD_ALIAS = "THUNDERCLOUD_ALIAS";
        public static string ThunderCloudAlias
        {
            get
            {
                return GetString(THUNDERCLOUD_ALIAS);
            }
            set
            {
                SetString(THUNDERCLOUD_ALIAS, value);
            }
        }

        /// <summary>
        /// Prefers a non-empty alias and otherwise falls back to the username, which may itself be
        /// null.
        /// </summary>
        public static string ThunderCloudAliasOrUsername
        {
            get
            {
                var login = ThunderCloudUsername;
                if (!string.IsNullOrEmpty(ThunderCloudAlias))
                {
                    login = ThunderCloudAlias;
                }

                return login;
            }
        }

        /// <summary>
        /// With both set, gives "alias (username)", e.g. alias A and username U give "A (U)";
        /// without an alias it is just the username.
        /// </summary>
        public static string ThunderCloudAliasWithUsername
        {
            get
            {
                var login = ThunderCloudUsername;
                if (!string.IsNullOrEmpty(ThunderCloudAlias))
                {
                    login = $"{ThunderCloudAlias} ({ThunderCloudUsername})";
                }

                return login;
            }
        }

        private const string PROMPT_FOR_ALIAS = "PROMPT_FOR_ALIAS";
        private static bool _promptForAlias;
        /// <summary>
        /// Setup case 27 sets this false and case 65 sets it true again; both AppScope presets also
        /// set it.
        /// </summary>
        public static bool PromptForAlias
        {
            get { return _promptForAlias; }
            set
            {
                _promptForAlias = value;
                SetBoolean(PROMPT_FOR_ALIAS, value);
            }
        }
        private const string PENDING_LOGIN_ALIAS = "PENDING_LOGIN_ALIAS";
        private static string _pendingLoginAlias;
        public static string PendingLoginAlias
        {
            get { return _pendingLoginAlias; }
            set
            {
                _pendingLoginAlias = value;
                SetString(PENDING_LOGIN_ALIAS, value);
            }
        }

        private const string HAS_DEFAULT_LOCATION = "HAS_DEFAULT_LOCATION";
        private static bool _hasDefaultLocation;
        public static bool HasDefaultLocation
        {            
            get { return _hasDefaultLocation; }
            set
            {
                _hasDefaultLocation = value;
                SetBoolean(HAS_DEFAULT_LOCATION, value);
            }
        }

        private const string THUNDERCLOUD_USER_ID = "THUNDERCLOUD_USER_ID";
		private static int _thunderCloudUserId;
		/// <summary>
		/// Changing the user id resets the group id to 0. On every assignment, even with an
		/// unchanged id, the setter re-points the per-user directories in SystemSettings.Current
		/// under LocalUserDataDirectory/&lt;id&gt;; id 42, for example, gives folders 42, 42/Survey
		/// and 42/FlightLogs. The survey folder is created if missing, and
		/// DirectoryMigrator.Migrate is then called with the roaming folder for the same id as its
		/// source.
		/// </summary>
		public static int ThunderCloudUserId
		{
			get
			{
				return _thunderCloudUserId;
			}
            set
            {
                // Compared before the field is updated, so the group reset happens only on a real
                // change.
                if (_thunderCloudUserId != value)
                {
                    ThunderCloudGroupId = 0;
                }
                _thunderCloudUserId = value;

                SetInt(THUNDERCLOUD_USER_ID, value);

                SystemSettings.Current.UserDataDirectory = Path.Combine(SystemSettings.Current.LocalUserDataDirectory, value.ToString());
	            SystemSettings.Current.UserSurveyDataDirectory = Path.Combine(SystemSettings.Current.LocalUserDataDirectory, value.ToString(), "Survey");
                SystemSettings.Current.FlightLogsDirectory = Path.Combine(SystemSettings.Current.LocalUserDataDirectory, value.ToString(), "FlightLogs");
                // Depends on FlightLogsDirectory, assigned on the line before, so the order must
                // stay.
                SystemSettings.Current.FlightLogsSummaryFile = Path.Combine(SystemSettings.Current.FlightLogsDirectory, "Summary.abfls");

	            if (!Directory.Exists(SystemSettings.Current.UserSurveyDataDirectory))
	            {
	                // CreateDirectory also creates the missing user folder above it.
	                Directory.CreateDirectory(SystemSettings.Current.UserSurveyDataDirectory);
	            }

                DirectoryMigrator.Migrate(Path.Combine(SystemSettings.Current.RoamingUserDataDirectory, value.ToString()), SystemSettings.Current.UserDataDirectory);
            }
		}

        /// <summary>
        /// Runtime-only; not stored.
        /// </summary>
        public static string ThunderCloudUserUid { get; set; }


        private const string THUNDERCLOUD_VALIDATED = "THUNDERCLOUD_VALIDATED";
		private static bool _thunderCloudValidated;
		/// <summary>
		/// Cleared by the username and password setters whenever either value changes.
		/// </summary>
		public static bool ThunderCloudUserValidated
		{
			get
			{
				return _thunderCloudValidated;
			}
			set
			{
				_thunderCloudValidated = value;
				SetBoolean(THUNDERCLOUD_VALIDATED, value);
			}
		}

        /// <summary>
        /// Runtime-only; not stored.
        /// </summary>
        public static bool PreventNextValidation { get; set; }

		private const string THUNDERCLOUD_LAST_VALID_USER = "THUNDERCLOUD_LAST_VALID_USER";
		private static string _thunderCloudLastValidUser;
		public static string ThunderCloudLastValidUser
		{
			get
			{
				return _thunderCloudLastValidUser;
			}
			set
			{
                _thunderCloudLastValidUser = value;
				SetString(THUNDERCLOUD_LAST_VALID_USER, value);
			}
		}

        private const string INITIAL_CONFIGURATION_COMPLETE = "INITIAL_CONFIGURATION_COMPLETE";
		private static bool _initialConfigurationComplete;
		public static bool InitialConfigurationComplete
		{
			get
			{
				return _initialConfigurationComplete;
			}
			set
			{
				_initialConfigurationComplete = value;
				SetBoolean(INITIAL_CONFIGURATION_COMPLETE, value);
			}
		}

        /// <summary>
        /// Runtime-only, unlike the persisted DisableInternetRequests.
        /// </summary>
        public static bool DisableNetworkTraffic { get; set; }

        /// <summary>
        /// Recomputed from the current user id on each read; it matches the UserDataDirectory path
        /// that the user id setter assigns.
        /// </summary>
        public static string DataDirectory
        {
            get
            {
                return Path.Combine(SystemSettings.Current.LocalUserDataDirectory, ThunderCloudUserId.ToString());
            }
        }

        private const string THUNDERCLOUD_GROUP_ID = "THUNDERCLOUD_GROUP_ID";
		private static int _thunderCloudGroupId;
		/// <summary>
		/// Reset to 0 by the ThunderCloudUserId setter whenever the user id changes, and by Setup
		/// case 15.
		/// </summary>
		public static int ThunderCloudGroupId
		{
			get
			{
				return _thunderCloudGroupId;
			}
			set
			{
				_thunderCloudGroupId = value;
				SetInt(THUNDERCLOUD_GROUP_ID, value);
			}
		}

		private const string THUNDERCLOUD_GROUP_UID = "THUNDERCLOUD_GROUP_UID";
		private static string _thunderCloudGroupUid;
		public static string ThunderCloudGroupUid
		{
			get
			{
				return _thunderCloudGroupUid;
			}
			set
			{
				// Null is stored as an empty string, so the getter returns empty rather than null
				// after any assignment.
				if (value == null)
					value = "";
				_thunderCloudGroupUid = value;
				SetString(THUNDERCLOUD_GROUP_UID, value);
			}
		}

	    /// <summary>
	    /// Set once in the static constructor and readonly.
	    /// </summary>
	    private static readonly bool s_obstructionsInstalled;
		public static bool ObstructionsInstalled
		{
			get
			{
				return s_obstructionsInstalled;
			}
		}

		/// <summary>
		/// A static field, not a const, like TRIAL_MODE and the trial keys below; its initializer
		/// runs before the static constructor body that reads it.
		/// </summary>
		private static string SHOW_OBSTRUCTIONS = "SHOW_OBSTRUCTIONS";
		private static bool s_showObstructions;

		/// <summary>
		/// Raised with the new value boxed as the sender.
		/// </summary>
		public static event EventHandler ShowObstructionsSettingChanged;

		public static bool ShowObstructions
		{
			get
			{
				return s_showObstructions;
			}
			set
			{
				s_showObstructions = value;
				SetBoolean(SHOW_OBSTRUCTIONS, value);

				if (ShowObstructionsSettingChanged != null)
					ShowObstructionsSettingChanged(s_showObstructions, EventArgs.Empty);
			}
		}

		private const string NAVIGATION_EXPIRY_DATE = "NAVIGATION_EXPIRY_DATE";

		private static bool s_navigationValid;

		public static event EventHandler NavigationWasEnabled;

		/// <summary>
		/// Stored date-only through SaveDate and read with GetDate, so an unparsable stored value
		/// reads as DateTime.MinValue.
		/// </summary>
		public static DateTime NavigationExpiryDate
		{
			get
			{
				return GetDate(NAVIGATION_EXPIRY_DATE);
			}

			// Writes only when the date differs from the stored one. With trial mode on and no
			// trial seconds left, it returns after saving and leaves the validity flag unchanged.
			// Otherwise validity is recomputed against the local time, and NavigationWasEnabled
			// fires only when validity goes from false to true.
			set
			{
				bool before = s_navigationValid;

				if (NavigationExpiryDate != value)
				{
                    SaveDate(NAVIGATION_EXPIRY_DATE, value);

					if (TrialMode && TrialSecondsRemaining == 0) 
						return;
					
					s_navigationValid = value > DateTime.Now;
					// before was captured prior to the save, so this detects the false-to-true
					// transition.
					if (before != s_navigationValid && s_navigationValid && NavigationWasEnabled != null)
						NavigationWasEnabled(s_navigationValid, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Setting it directly changes only the runtime flag and logs it; the stored expiry date is
		/// not touched.
		/// </summary>
		public static bool NavigationValid
		{
			get
			{
				return s_navigationValid;
			}
			set
			{
				s_navigationValid = value;
				Logging.Instance.LogInformation("Navigation enabled: {0}", value);
			}
		}

        private static string TRIAL_MODE = "TRIAL_MODE";
		private static bool s_trialMode;

		/// <summary>
		/// Switching into trial mode resets the remaining time to 300 * 60 = 18,000 seconds;
		/// switching off, or setting the same value again, leaves the time alone. The stored flag
		/// is written on every assignment, even when unchanged.
		/// </summary>
		public static bool TrialMode
		{
			get
			{
				return s_trialMode;
			}
			set
			{
				if (s_trialMode != value)
				{
					Logging.Instance.LogInformation("Trial mode changed to {0}", value);
					s_trialMode = value;
					if (value)
					{
						Logging.Instance.LogInformation(" ***!!!! Trial exipry reset");
                        TrialSecondsRemaining = 300 * 60;
					}
				}
				SetBoolean(TRIAL_MODE, value);
			}
		}

		private static string TRIAL_SECONDS_REMAINING = "TRIAL_SECONDS_REMAINING";

		/// <summary>
		/// Read through to the store each time.
		/// </summary>
		public static int TrialSecondsRemaining
		{
			get
			{
				return GetInt(TRIAL_SECONDS_REMAINING);
			}
			set
			{
				SetInt(TRIAL_SECONDS_REMAINING, value);
			}
		}

		private static string TRIAL_START_DATE = "TRIAL_START_DATE";

		/// <summary>
		/// Stored in the UTC date-and-time format and read strictly, so a malformed stored value
		/// throws.
		/// </summary>
		public static DateTime TrialStartDate
		{
			get
			{
				return GetDateTime(TRIAL_START_DATE);
			}
			set
			{
				SetDateTime(TRIAL_START_DATE, value);
			}
		}

        private const string DEPARTURE_TIME = "DEPARTURE_TIME";
        private static DateTime s_departureTime;
		/// <summary>
		/// Logs the old and new values to the console, then stores the new one in the UTC
		/// date-and-time format.
		/// </summary>
		public static DateTime DepartureTime
		{
			get
			{
				return s_departureTime;
			}
			set
			{
			    Console.WriteLine("Set Departure Date from {0} to {1}", s_departureTime, value);
				SetDateTime(DEPARTURE_TIME, s_departureTime = value);
			}
		}

        private const string USE_DEPARTURE_TIME = "USE_DEPARTURE_TIME";
        private static bool s_useDepartureTime;
		public static bool UseDepartureTime
		{
			get
			{
				return s_useDepartureTime;
			}
			set
			{
				s_useDepartureTime = value;
				SetBoolean(USE_DEPARTURE_TIME, value);
			}
		}

        private const string REQUIRED_ARRIVAL_TIME = "REQUIRED_ARRIVAL_TIME";
        private static DateTime s_requiredArrivalTime;
		/// <summary>
		/// Same logging and storage as DepartureTime.
		/// </summary>
		public static DateTime RequiredArrivalTime
		{
			get
			{
				return s_requiredArrivalTime;
			}
			set
			{
                Console.WriteLine("Set RequiredArrivalTime from {0} to {1}", s_requiredArrivalTime, value);
				SetDateTime(REQUIRED_ARRIVAL_TIME, s_requiredArrivalTime = value);
			}
		}

		private const string SHOW_EXTENDED_RUNWAY_CENTRE_LINES = "SHOW_EXTENDED_RUNWAY_CENTRE_LINES";
		private static bool s_showExtendedRunwayCentreLines;
		public static bool ShowExtendedRunwayCentreLines
		{
			get
			{
				return s_showExtendedRunwayCentreLines;
			}
			set
			{
				s_showExtendedRunwayCentreLines = value;
				SetBoolean(SHOW_EXTENDED_RUNWAY_CENTRE_LINES, value);
			}
		}

		private const string ZOOM_ON_DESTINATION = "ZOOM_ON_DESTINATION";
		private static bool s_zoomOnDestination;
		public static bool ZoomOnDestination
		{
			get
			{
				return s_zoomOnDestination;
			}
			set
			{
				s_zoomOnDestination = value;
				SetBoolean(ZOOM_ON_DESTINATION, value);
			}
		}

		private const string ZOOM_WHEN_TAXIING = "ZOOM_WHEN_TAXIING";
		private static bool s_zoomWhenTaxiing;
		public static bool ZoomWhenTaxiing
		{
			get
			{
				return s_zoomWhenTaxiing;
			}
			set
			{
				s_zoomWhenTaxiing = value;
				SetBoolean(ZOOM_WHEN_TAXIING, value);
			}
		}

		private const string HAS_SHOWN_HELP_ON_STARTUP = "HAS_SHOWN_HELP_ON_STARTUP";
		public static bool HasShownHelpOnStartup
		{
			get
			{
				return GetBoolean(HAS_SHOWN_HELP_ON_STARTUP);
			}
			set
			{
				SetBoolean(HAS_SHOWN_HELP_ON_STARTUP, value);
			}
		}

		private const string TRACK_UP_MODE = "TRACK_UP_MODE";
		private static bool s_trackUpMode;
		/// <summary>
		/// Setup cases 11, 55 and 61 set this in turn; a full migration leaves it false.
		/// </summary>
		public static bool TrackUpMode
		{
            get { return s_trackUpMode; }
            set { SetBoolean(TRACK_UP_MODE, s_trackUpMode = value); }
		}

		private const string HIDE_SCALE = "HIDE_SCALE";
		private static bool s_hideScale;
		public static bool HideScale
		{
			get
			{
				return s_hideScale;
			}
			set
			{
				s_hideScale = value;
				SetBoolean(HIDE_SCALE, value);
			}
		}

		private const string CURRENT_AIRSPACE_DATE_KEY = "CURRENT_AIRSPACE_DATE";

        /// <summary>
        /// Uses NSUserDefaults.MachineDefaults, a different store from Settings, so RemoveSetting
        /// and the other helpers never reach this key. The getter parses without catching, so a
        /// malformed stored string throws; a missing one gives DateTime.MinValue.
        /// </summary>
        public static DateTime InstalledAirspaceDate
        {
            get
            {
                var dateString = NSUserDefaults.MachineDefaults.StringForKey(CURRENT_AIRSPACE_DATE_KEY);
                if (dateString == null)
                {
                    return DateTime.MinValue;
                }
                else
                {
                    return DateTime.ParseExact(dateString, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                }
            }
            set
            {
                // Stored date-only without UTC conversion, then synchronized.
                NSUserDefaults.MachineDefaults.SetString(DateToString(value), CURRENT_AIRSPACE_DATE_KEY);
                NSUserDefaults.MachineDefaults.Synchronize();
            }
        }

		private const string LAUNCH_COUNT = "LAUNCH_COUNT";

		/// <summary>
		/// Reset to 0 by Setup after a migration, and by CFBundleVersion when the bundle version
		/// changes.
		/// </summary>
		public static int LaunchCount
		{
			get
			{
				return GetInt(LAUNCH_COUNT);
			}
			set
			{
				SetInt(LAUNCH_COUNT, value);
			}
		}

		private const string NEVER_PROMPT_TO_RATE_RUNWAYHD = "NEVER_PROMPT_TO_RATE_RUNWAYHD";

		public static bool NeverPromptToRateRunwayHD
		{
			get
			{
				return GetBoolean(NEVER_PROMPT_TO_RATE_RUNWAYHD);
			}
			set
			{
				SetBoolean(NEVER_PROMPT_TO_RATE_RUNWAYHD, value);
			}
		}

		private const string CFBUNDLEVERSION = "CFBUNDLEVERSION";

		/// <summary>
		/// A new bundle version string is stored and resets the rating prompt flag and the launch
		/// count; assigning the current value does nothing.
		/// </summary>
		public static string CFBundleVersion
		{
			get
			{
				return GetString(CFBUNDLEVERSION);
			}
			set
			{				
				if (GetString(CFBUNDLEVERSION) != value)
				{
					SetString(CFBUNDLEVERSION, value);
					NeverPromptToRateRunwayHD = false;
					LaunchCount = 0;
				}
			}
		}

        private const string PROMPT_TO_POST_ON_FACEBOOK_ON_ARRIVAL = "PROMPT_TO_POST_ON_FACEBOOK_ON_ARRIVAL";
        [Obsolete]
        public static bool PromptToPostOnFacebookOnArrival
        {
            get
            {
                return GetBoolean(PROMPT_TO_POST_ON_FACEBOOK_ON_ARRIVAL);
            }
            set
            {
                SetBoolean(PROMPT_TO_POST_ON_FACEBOOK_ON_ARRIVAL, value);
            }
        }

        private const string PROMPT_TO_POST_ON_TWITTER_ON_ARRIVAL = "PROMPT_TO_POST_ON_TWITTER_ON_ARRIVAL";
        [Obsolete]
        public static bool PromptToPostOnTwitterOnArrival
        {
            get
            {
                return GetBoolean(PROMPT_TO_POST_ON_TWITTER_ON_ARRIVAL);
            }
            set
            {
                SetBoolean(PROMPT_TO_POST_ON_TWITTER_ON_ARRIVAL, value);
            }
        }

		private const string SHOW_WAYPOINT_LABELS_ON_MAP = "SHOW_WAYPOINT_LABELS_ON_MAP";
        private static bool s_showWaypointLabelsOnMap;
        public static bool ShowWaypointLabelsOnMap
		{
			get
			{
                return s_showWaypointLabelsOnMap;
			}
			set
			{
				SetBoolean(SHOW_WAYPOINT_LABELS_ON_MAP, value);
                s_showWaypointLabelsOnMap = value;
			}
		}

        public static event EventHandler<EventArgs<bool>> TerrainShadingSettingChanged;

        private const string SHOW_TERRAIN_SHADING = "SHOW_TERRAIN_SHADING";
        private static bool s_showTerrainShading;
        public static bool ShowTerrainShading
        {
            get
            {
                return s_showTerrainShading;
            }
            set
            {
                SetBoolean(SHOW_TERRAIN_SHADING, value);
                s_showTerrainShading = value;
                // Raised with typeof(SettingsManager) as the sender after both the store and the
                // cache are updated.
                TerrainShadingSettingChanged?.Invoke(typeof(SettingsManager), new EventArgs<bool>(value));
            }
        }

		private const string SHOW_RANGE_CIRCLE = "SHOW_RANGE_CIRCLE";
		private static bool s_showRangeCircleOnMap;
		public static bool ShowRangeCircleOnMap
		{
			get
			{
				return s_showRangeCircleOnMap;
			}
			set
			{
				SetBoolean(SHOW_RANGE_CIRCLE, value);
				s_showRangeCircleOnMap = value;
			}
		}

		private const string USE_WIND_FOR_RANGE = "USE_WIND_FOR_RANGE";
		private static bool s_useWindForRangeCircle;
		public static bool UseWindForRangeCircle
		{
			get
			{
				return s_useWindForRangeCircle;
			}
			set
			{
				SetBoolean(USE_WIND_FOR_RANGE, value);
				s_useWindForRangeCircle = value;
			}
		}

		private const string SHOW_FUEL_CIRCLE = "SHOW_FUEL_CIRCLE";
		private static bool s_showFuelCircle;
		public static bool ShowFuelCircle
		{
			get
			{
				return s_showFuelCircle;
			}
			set
			{
				SetBoolean(SHOW_FUEL_CIRCLE, value);
				s_showFuelCircle = value;
			}
		}

		private const string DOWNLOADING_FEED_IDS = "DOWNLOADING_FEED_IDS";
	    /// <summary>
	    /// Kept as a comma-separated string, e.g. ids 3 and 8 are stored as "3,8". The getter
	    /// parses on every read, so a non-numeric entry makes int.Parse throw. The setter is
	    /// private, so changes go through the three methods below.
	    /// </summary>
	    public static IList<int> DownloadingFeedIds
		{
			get
			{
				string downloadingIds = GetString(DOWNLOADING_FEED_IDS);
				if (!string.IsNullOrEmpty(downloadingIds))
					return downloadingIds.Split(',').Convert<string, int>(s => int.Parse(s));
				else
					return new List<int>();
			}
			private set
			{
				StringBuilder b = new StringBuilder();
				for (int i = 0; i < value.Count; i++)
				{
					// Commas go only between items, so a single id is stored with no separator.
					if (i > 0) b.Append(',');
					b.Append(value[i].ToString());
				}
				SetString(DOWNLOADING_FEED_IDS, b.ToString());
			}
		}

		public static void ClearDownloadingFeedsIds()
		{
			DownloadingFeedIds = new List<int>();
		}

        /// <summary>
        /// Read-modify-write of the whole list: it adds the id only if absent, then stores the list
        /// again, so this method never adds a duplicate.
        /// </summary>
        public static void AddDownloadingFeedId(int id)
		{
			var ids = DownloadingFeedIds;
			if (!ids.Contains(id))
				ids.Add(id);
			DownloadingFeedIds = ids;
		}

		/// <summary>
		/// Removes the id if present and stores the list again; an absent id just rewrites the same
		/// list.
		/// </summary>
		public static void RemovedDownloadingFeedId(int id)
		{
			var ids = DownloadingFeedIds;
			if (ids.Contains(id))
				ids.Remove(id);
			DownloadingFeedIds = ids;
		}

		#region Network

		/// <summary>
		/// Both location flags are fixed to true in code.
		/// </summary>
		public static bool EnableGpsLocationUpload
		{
			get
			{
				return true;
			}
		}

	    public static bool EnablePeerGpsLocationDownload
	    {
	        get
	        {
	            return true;
	        }
	    }

		private const string LIVE_SERVICES_IP = "LIVE_SERVICES_IP";
		/// <summary>
		/// The endpoint settings in this region are overwritten from NetworkSettings.Current each
		/// time ReloadNetworkSettings runs, so a value written here directly lasts only until the
		/// next reload.
		/// </summary>
		public static string LiveServicesServerIp
		{
			get
			{
				return GetString(LIVE_SERVICES_IP);
			}
			set
			{
				SetString(LIVE_SERVICES_IP, value);
			}
		}

        private const string VIDEO_SERVER_HOSTNAME = "VIDEO_SERVER_HOSTNAME";
        public static string VideoServerHostname
        {
            get
            {
                return GetString(VIDEO_SERVER_HOSTNAME);
            }
            set
            {
                SetString(VIDEO_SERVER_HOSTNAME, value);
            }
        }

        private const string LIVE_SERVICES_URL = "LIVE_SERVICES_URL";
		public static string LiveServicesServerUrl
		{
			get
			{
				return GetString(LIVE_SERVICES_URL);
			}
			set
			{
				SetString(LIVE_SERVICES_URL, value);
			}
		}

		private const string ANNOTATIONS_PORT = "ANNOTATIONS_PORT";
		public static int AnnotationsPort
		{
			get
			{
				return GetInt(ANNOTATIONS_PORT);
			}
			set
			{
				SetInt(ANNOTATIONS_PORT, value);
			}
		}

		private const string MAP_ANNOTATIONS_PORT = "MAP_ANNOTATIONS_PORT";
		public static int MapAnnotationsPort
		{
			get
			{
				return GetInt(MAP_ANNOTATIONS_PORT);
			}
			set
			{
				SetInt(MAP_ANNOTATIONS_PORT, value);
			}
		}

		private const string PEER_TRACKING_PORT = "PEER_TRACKING_PORT";
		public static int PeerTrackingPort
		{
			get
			{
				return GetInt(PEER_TRACKING_PORT);
			}
			set
			{
				SetInt(PEER_TRACKING_PORT, value);
			}
		}

		private const string AWES_PORT = "AWES_PORT";
		public static int AwesPort
		{
			get
			{
				return GetInt(AWES_PORT);
			}
			set
			{
				SetInt(AWES_PORT, value);
			}
		}

		#endregion

		/// <summary>
		/// Per-item flag keys take the form __DISABLE.category.item; category Layers and item Grid,
		/// for example, give __DISABLE.Layers.Grid.
		/// </summary>
		private const string DISABLE = "__DISABLE.";

		public static bool IsDisabled(string category, string item)
		{
			return GetBoolean(DISABLE + category + "." + item);
		}

		public static void SetDisabled(string category, string item, bool disable)
		{
			SetBoolean(DISABLE + category + "." + item, disable);
			Logging.Instance.LogInformation($"SetDisabled {disable} for {item}");
		}

		/// <summary>
		/// A separate key space from DISABLE, so IsEnabled and IsDisabled for the same item are
		/// independent flags and both can be true.
		/// </summary>
		private const string ENABLE = "__ENABLE.";

		public static bool IsEnabled(string category, string item)
		{
			return GetBoolean(ENABLE + category + "." + item);
		}

		public static void SetEnabled(string category, string item, bool enable)
		{
			SetBoolean(ENABLE + category + "." + item, enable);
            Logging.Instance.LogInformation($"SetEnabled {enable} for {item}");
		}

		public static void ListAllEnabled(string category)
		{
		}

		/// <summary>
		/// Format for per-checklist position keys; group G and name N give __CHECKLIST_POS.G.N.
		/// </summary>
		private const string CHECKLIST_POSITION = "__CHECKLIST_POS.{0}.{1}";

		private static string GenerateChecklistPositionKey(string checklistGroup, string checklistName)
		{
            return string.Format(CHECKLIST_POSITION, checklistGroup, checklistName);
		}

		/// <summary>
		/// The stored value is "section|item", so "3|7" gives section 3, item 7. A missing value,
		/// or one that does not split into exactly two parts, gives 0 and 0; two parts that are not
		/// numbers make int.Parse throw.
		/// </summary>
		public static void GetChecklistPosition(string checklistGroup, string checklistName, out int sectionIndex, out int itemIndex)
		{
			var posString = GetString(GenerateChecklistPositionKey(checklistGroup, checklistName));
			if (posString == null)
			{
				itemIndex = sectionIndex = 0;
				return;
			}

			var splat = posString.Split('|');
			if (splat.Length == 2)
			{
				sectionIndex = int.Parse(splat[0]);
				itemIndex = int.Parse(splat[1]);
			}
			else
			{
				itemIndex = sectionIndex = 0;
			}
		}

		/// <summary>
		/// Writes the "section|item" string that GetChecklistPosition parses.
		/// </summary>
		public static void SetChecklistPosition(string checklistGroup, string checklistName, int sectionIndex, int itemIndex)
		{
			SetString(GenerateChecklistPositionKey(checklistGroup, checklistName), string.Format("{0}|{1}", sectionIndex, itemIndex));
		}

        #region Active Checklist

        private const string ACTIVE_CHECKLIST_GROUP = "ACTIVE_CHECKLIST_GROUP";
        private const string ACTIVE_CHECKLIST_TITLE = "ACTIVE_CHECKLIST_TITLE";

        /// <summary>
        /// Empty stored strings come back as null, mirroring SetActiveChecklist, which stores null
        /// as empty.
        /// </summary>
        public static void GetActiveChecklist(out string clGroup, out string clTitle)
        {
            clGroup = GetString(ACTIVE_CHECKLIST_GROUP);
            clTitle = GetString(ACTIVE_CHECKLIST_TITLE);
            if (clGroup == "")
            {
                clGroup = null;
            }

            if (clTitle == "")
            {
                clTitle = null;
            }
        }

        /// <summary>
        /// Null is stored as an empty string; GetActiveChecklist turns it back into null.
        /// </summary>
        public static void SetActiveChecklist(string clGroup, string clTitle)
        {
            if (clGroup == null)
            {
                clGroup = "";
            }

            SetString(ACTIVE_CHECKLIST_GROUP, clGroup);
            if (clTitle == null)
            {
                clTitle = "";
            }
            SetString(ACTIVE_CHECKLIST_TITLE, clTitle);
        }

        #endregion

        private const string SHOW_GRID = "SHOW_GRID";
		private static bool s_showGrid;
		public static bool ShowGrid
		{
			get
			{
				return s_showGrid;
			}
			set
			{
                s_showGrid = value;
                SetBoolean(SHOW_GRID, s_showGrid);
			}
		}

		private const string SYNC_ON_3G = "SYNC_ON_3G";
		private static bool s_syncOn3g;
		public static bool SyncOn3g
		{
			get
			{
				return s_syncOn3g;
			}
			set
			{
                s_syncOn3g = value;
                SetBoolean(SYNC_ON_3G, s_syncOn3g);		        
			}
		}

		private const string TEXT_CHAT = "TEXT_CHAT";
		private static bool s_textChat;
		public static bool TextChat
		{
            get
            {
                return s_textChat;
            }
            set
            {
                s_textChat = value;
                SetBoolean(TEXT_CHAT, s_textChat);
            }
		}

		private const string SHOW_MAP_COORDINATES = "SHOW_MAP_COORDINATES";
		private static bool s_showMapCoordinates;
		/// <summary>
		/// The key string differs from the property name; the key is what is stored.
		/// </summary>
		public static bool ShowMapCoordinatesOnDataBar
		{
			get
			{
				return s_showMapCoordinates;
			}
			set
			{
				s_showMapCoordinates = value;
				SetBoolean(SHOW_MAP_COORDINATES, value);
			}
		}

		private const string HIDE_DOCUMENTS_ON_MAP = "HIDE_DOCUMENTS_ON_MAP";
		private static bool s_hideDocumentsOnMap;
		public static bool HideDocumentsOnMap
		{
			get
			{
				return s_hideDocumentsOnMap;
			}
			set
			{
				s_hideDocumentsOnMap = value;
				SetBoolean(HIDE_DOCUMENTS_ON_MAP, value);
			}
		}

		private const string REDRAW_VECTOR_IMAGE_WHILE_SCROLLING = "REDRAW_VECTOR_IMAGE_WHILE_SCROLLING";
		private static bool s_redrawVectorImageWhileScrolling;
		public static bool RedrawVectorImageWhileScrolling
		{
			get
			{
				return s_redrawVectorImageWhileScrolling;
			}
			set
			{
				s_redrawVectorImageWhileScrolling = value;
				SetBoolean(REDRAW_VECTOR_IMAGE_WHILE_SCROLLING, value);
			}
		}

		private const string AIRSPACE_ALERTS_BOUNCE_INITIALLY = "AIRSPACE_ALERTS_BOUNCE_INITIALLY";
		private static bool s_airspaceAlertsBounceInitially;
		public static bool AirspaceAlertsBounceInitially
		{
			get
			{
				return s_airspaceAlertsBounceInitially;
			}
			set
			{
				s_airspaceAlertsBounceInitially = value;
				SetBoolean(AIRSPACE_ALERTS_BOUNCE_INITIALLY, value);
			}
		}

		private const string AIRSPACE_ALERTS_APPEAR_MINIMISED = "AIRSPACE_ALERTS_APPEAR_MINIMISED";
		private static bool s_airspaceAlertsAppearMinimised;
		public static bool AirspaceAlertsAppearMinimised
		{
			get
			{
				return s_airspaceAlertsAppearMinimised;
			}
			set
			{
				s_airspaceAlertsAppearMinimised = value;
				SetBoolean(AIRSPACE_ALERTS_APPEAR_MINIMISED, value);
			}
		}

		private const string NO_LOGIN_MODE_ENABLED = "NO_LOGIN_MODE_ENABLED";
		private static bool s_noLoginModeEnabled;
		public static bool NoLoginModeEnabled
		{
			get
			{
				return s_noLoginModeEnabled;
			}
			set
			{
				s_noLoginModeEnabled = value;
				SetBoolean(NO_LOGIN_MODE_ENABLED, value);
			}
		}

		private const string DATA_BAR_SHOW_MODE = "DATA_BAR_SHOW_MODE";
		private static DatabarShowMode s_dataBarShowMode;
		public static DatabarShowMode DataBarShowMode
		{
			get
			{
				return s_dataBarShowMode;
			}
			set
			{
			    // The enum is stored as its int value, and the static constructor casts it back.
			    SetInt(DATA_BAR_SHOW_MODE, (int)(s_dataBarShowMode = value));
			}
		}

		private const string DISABLE_SCROLLING_WHILE_TRACKING = "DISABLE_SCROLLING_WHILE_TRACKING";
		private static bool s_disableScrollingWhileTracking;
		public static bool DisableScrollingWhileTracking
		{
			get
			{
				return s_disableScrollingWhileTracking;
			}
			set
			{
				s_disableScrollingWhileTracking = value;
				SetBoolean(DISABLE_SCROLLING_WHILE_TRACKING, value);
			}
		}

		private const string UPPER_AIRSPACE_ALTITUDE_METRES = "UPPER_AIRSPACE_ALTITUDE_METRES";
		private static float s_upperAirspaceAlitudeMetres;
		/// <summary>
		/// Backs both this float metres property and the Distance wrapper below.
		/// </summary>
		public static float UpperAirspacePlanningAltitudeMetres
		{
			get
			{
				return s_upperAirspaceAlitudeMetres;
			}
			set
			{
				s_upperAirspaceAlitudeMetres = value;
				SetFloat(UPPER_AIRSPACE_ALTITUDE_METRES, value);
			}
		}

        /// <summary>
        /// Wraps the cached metres in a Distance; setting it stores value.Metres through the float
        /// property.
        /// </summary>
        public static Distance UpperAirspacePlanningAltitude
		{
			get
			{
                return new Distance(s_upperAirspaceAlitudeMetres, DistanceUnit.Metres);
			}
			set
			{
			    UpperAirspacePlanningAltitudeMetres = (float) value.Metres;
			}
		}

		private const string OFFSET_WAYPOINTS_WHILE_DRAGGING = "OFFSET_WAYPOINTS_WHILE_DRAGGING";
		private static bool s_offsetWaypointsWhileDragging;
		public static bool OffsetWaypointsWhileDragging
		{
			get
			{
				return s_offsetWaypointsWhileDragging;
			}
			set
			{
				s_offsetWaypointsWhileDragging = value;
				SetBoolean(OFFSET_WAYPOINTS_WHILE_DRAGGING, value);
			}
		}

		/// <summary>
		/// The key name differs from HideVehiclePredictionLine, which it backs; the key string is
		/// what is stored, so keep it as is.
		/// </summary>
		private const string HIDE_FIVE_MINUTE_LINE = "HIDE_FIVE_MINUTE_LINE";
		private static bool s_hideFiveMinuteLine;
		public static bool HideVehiclePredictionLine
		{
			get
			{
				return s_hideFiveMinuteLine;
			}
			set
			{
				s_hideFiveMinuteLine = value;
				SetBoolean(HIDE_FIVE_MINUTE_LINE, value);
			}
		}

		private const string SHOWS_ZOOM_BUTTONS = "SHOWS_ZOOM_BUTTONS";

        /// <summary>
        /// Read through to the store each time.
        /// </summary>
        public static bool ShowsZoomButtons
        {
            get { return GetBoolean(SHOWS_ZOOM_BUTTONS); }
            set { SetBoolean(SHOWS_ZOOM_BUTTONS, value); }
        }


		private const string HIDE_POINTS_OF_INTEREST = "HIDE_POINTS_OF_INTEREST";
		private static bool s_hidePointsOfInterest;
		public static bool HidePointsOfInterest
		{
			get
			{
				return s_hidePointsOfInterest;
			}
			set
			{
				s_hidePointsOfInterest = value;
				SetBoolean(HIDE_POINTS_OF_INTEREST, value);
			}
		}

		private const string HIDE_ROUTE = "HIDE_ROUTE";
		private static bool s_hideRoute;
		public static bool HideRoute
		{
			get
			{
				return s_hideRoute;
			}
			set
			{
				s_hideRoute = value;
				SetBoolean(HIDE_ROUTE, value);
			}
		}

		/// <summary>
		/// Runtime-only; not stored.
		/// </summary>
		public static bool TemporarilyHideRoute { get; set; }

		private const string SHOW_HIDE_ROUTE_BUTTON_ON_MAP = "SHOW_HIDE_ROUTE_BUTTON_ON_MAP";
		private static bool s_showHideRouteButtonOnMap;
		public static bool ShowHideRouteButtonOnMap
		{
			get
			{
				return s_showHideRouteButtonOnMap;
			}
			set
			{
				SetBoolean(SHOW_HIDE_ROUTE_BUTTON_ON_MAP, s_showHideRouteButtonOnMap = value);
			}
		}

		private const string DISABLE_SOUNDS = "DISABLE_SOUNDS";
		private static bool s_disableSounds;
		public static bool DisableSounds
		{
			get
			{
				return s_disableSounds;
			}
			set
			{
				s_disableSounds = value;
				SetBoolean(DISABLE_SOUNDS, value);
			}
		}

		private const string ALERT_MAX_SPEED_METRES_PER_SECOND = "ALERT_MAX_SPEED_METRES_PER_SECOND";
		private static float s_alertMaxSpeedMetresPerSecond;
		/// <summary>
		/// Stored in metres per second; AlertMaxSpeed wraps the same value as a Speed.
		/// </summary>
		public static float AlertMaxSpeedMetresPerSecond
		{
			get
			{
				return s_alertMaxSpeedMetresPerSecond;
			}
			set
			{
				s_alertMaxSpeedMetresPerSecond = value;
				SetFloat(ALERT_MAX_SPEED_METRES_PER_SECOND, value);
			}
		}

		public static Speed AlertMaxSpeed
		{
			get
			{
                return new Speed(AlertMaxSpeedMetresPerSecond, SpeedUnit.Mps);
			}
			set
			{
			    AlertMaxSpeedMetresPerSecond = (float) value.MetresPerSecond;
			}
		}

		/// <summary>
		/// True only when all four checks pass; each one compares a flag mask with the current
		/// value.
		/// </summary>
		public static bool IsProductAndDeviceAndAppScopeAndUserType(Core.Product productFlags, DeviceClassification
            deviceTypeFlags, Garvelin.Components.Common.AppScope appScope, UserType userType)
		{
			return IsProduct(productFlags) && IsAppleDeviceType(deviceTypeFlags) && IsAppScope(appScope) && IsUserType(userType);
		}

		/// <summary>
		/// Treats the argument as a mask: true when every bit of the current Product is set in it,
		/// so a mask combining Civil and Military matches a current Military. A current value of 0
		/// matches any mask.
		/// </summary>
		public static bool IsProduct(Product productFlags)
		{
			return (productFlags & Product) == Product;
		}

		/// <summary>
		/// True if any of the given masks matches the current device type.
		/// </summary>
		public static bool IsAppleDeviceType(params DeviceClassification[] deviceTypeFlags)
		{
		    return deviceTypeFlags.Any(IsAppleDeviceType);
		}

		public static bool IsAppleDeviceType(DeviceClassification deviceTypeFlags)
		{
			return (deviceTypeFlags & AppleDeviceType) == AppleDeviceType;
		}

		/// <summary>
		/// The same mask test against the cached scope.
		/// </summary>
		public static bool IsAppScope(Garvelin.Components.Common.AppScope appScope)
		{
			return (appScope & AppScope) == AppScope;
		}

		/// <summary>
		/// The same mask test against the runtime user type.
		/// </summary>
		public static bool IsUserType(UserType userType)
		{
			return (userType & UserType) == UserType;
		}

        /// <summary>
        /// True only for a main screen height of exactly 812 points.
        /// </summary>
        public static bool IsiPhoneX => UIScreen.MainScreen.Bounds.Height == 812;
        
		/// <summary>
		/// Fixed to Pad, so every device-type check above compares against Pad.
		/// </summary>
		public static DeviceClassification AppleDeviceType
		{
			get
			{
                return DeviceClassification.Pad;
			}
		}
		#endregion

		private const string DISABLE_PLAYER_TAGS = "DISABLE_PLAYER_TAGS";
		private static bool s_disablePlayerTags;
		public static bool DisablePlayerTags
		{
			get
			{
				return s_disablePlayerTags;
			}
			set
			{
				s_disablePlayerTags = value;
				SetBoolean(DISABLE_PLAYER_TAGS, value);
			}
		}

		private const string ENABLE_AWES_FEED = "ENABLE_AWES_FEED";
		private static bool s_enableAwesFeed;
		public static bool EnableAwesFeed
		{
			get
			{
				return s_enableAwesFeed;
			}
			set
			{
				s_enableAwesFeed = value;
				SetBoolean(ENABLE_AWES_FEED, value);
			}
		}

		private const string ENABLE_HATBOX = "ENABLE_HATBOX";
		private static bool s_enableHatbox;
		public static bool EnableHatbox
		{
			get
			{
				return s_enableHatbox;
			}
			set
			{
				s_enableHatbox = value;
				SetBoolean(ENABLE_HATBOX, value);
			}
		}

		private const string HATBOX_SIZE = "HATBOX_SIZE";
		private static float s_hatboxSize;
		/// <summary>
		/// Setup case 6 seeds size 1.0 and transparency 0.8.
		/// </summary>
		public static float HatboxSize
		{
			get
			{
				return s_hatboxSize;
			}
			set
			{
				s_hatboxSize = value;
				SetFloat(HATBOX_SIZE, value);
			}
		}

		private const string HATBOX_TRANSPARENCY = "HATBOX_TRANSPARENCY";
		private static float s_hatboxTransparency;
		public static float HatboxTransparency
		{
			get
			{
				return s_hatboxTransparency;
			}
			set
			{
				s_hatboxTransparency = value;
				SetFloat(HATBOX_TRANSPARENCY, value);
			}
		}

		private const string DOWNLOAD_BREADCRUMBS = "DOWNLOAD_BREADCRUMBS";
		private static bool s_downloadBreadcrumbs;
		public static bool DownloadBreadcrumbs
		{
			get
			{
				return s_downloadBreadcrumbs;
			}
			set
			{
				s_downloadBreadcrumbs = value;
				SetBoolean(DOWNLOAD_BREADCRUMBS, value);
			}
		}

		private const string DOWNLOAD_WEATHER = "DOWNLOAD_WEATHER";
		private static bool s_downloadWeather;
		public static bool DownloadWeather
		{
			get
			{
				return s_downloadWeather;
			}
			set
			{
				s_downloadWeather = value;
				SetBoolean(DOWNLOAD_WEATHER, value);
			}
		}

		private const string SYNC_POIS = "SYNC_POIS";
		private static bool s_syncPois;
		public static bool SyncPois
		{
			get
			{
				return s_syncPois;
			}
			set
			{
				s_syncPois = value;
				SetBoolean(SYNC_POIS, value);
			}
		}

		private const string SYNC_FLIGHTLOGS = "SYNC_FLIGHTLOGS";
		private static bool s_syncFlightlogs;
		public static bool SyncFlightlogs
		{
			get
			{
				return s_syncFlightlogs;
			}
			set
			{
				s_syncFlightlogs = value;
				SetBoolean(SYNC_FLIGHTLOGS, value);
			}
		}

		private const string SYNC_FLIGHTLOGS_DURATION = "SYNC_FLIGHTLOGS_DURATION";


        /// <summary>
        /// Stored as free-form text; nothing here parses it.
        /// </summary>
        public static string SyncFlightLogsDuration
		{
			get
			{
				return GetString(SYNC_FLIGHTLOGS_DURATION);
			}
			set
			{
				SetString(SYNC_FLIGHTLOGS_DURATION, value); 
			}
		}

		private const string SYNC_DOCUMENTS = "SYNC_DOCUMENTS";
		private static bool s_syncDocuments;
		public static bool SyncDocuments
		{
			get
			{
				return s_syncDocuments;
			}
			set
			{
				s_syncDocuments = value;
				SetBoolean(SYNC_DOCUMENTS, value);
			}
		}

		private const string AUTO_HIDE_OBSTRUCTION_THREAT_INDICATOR = "AUTO_HIDE_OBSTRUCTION_THREAT_INDICATOR";
		private static bool s_autoHideObstructionThreatIndicator;
		public static bool AutoHideObstructionThreatIndicator
		{
			get
			{
				return s_autoHideObstructionThreatIndicator;
			}
			set
			{
				s_autoHideObstructionThreatIndicator = value;
				SetBoolean(AUTO_HIDE_OBSTRUCTION_THREAT_INDICATOR, value);
			}
		}

		private const string OBSTRUCTION_VERTICAL_WARNING_THRESHOLD_METRES = "OBSTRUCTION_VERTICAL_WARNING_THRESHOLD_METRES";
		private static float s_obstructionVerticalWarningThresholdMetres;
		public static float ObstructionVerticalWarningThresholdMetres
		{
			get
			{
				return s_obstructionVerticalWarningThresholdMetres;
			}
			set
			{
				s_obstructionVerticalWarningThresholdMetres = value;
				SetFloat(OBSTRUCTION_VERTICAL_WARNING_THRESHOLD_METRES, value);
			}
		}

		private const string OBSTRUCTION_WARNING_TIME_AHEAD = "OBSTRUCTION_WARNING_TIME_AHEAD";
		private static int s_obstructionWarningTimeAhead;
		public static int ObstructionWarningSecondsAhead
		{
			get
			{
				return s_obstructionWarningTimeAhead;
			}
			set
			{
				s_obstructionWarningTimeAhead = value;
				SetInt(OBSTRUCTION_WARNING_TIME_AHEAD, value);
			}
		}

        /// <summary>
        /// Unpacks a 32-bit value as red, green, blue and alpha from the high byte down and scales
        /// each byte to 0..1; 0xFF8000FF, for example, gives (1, 0.502, 0, 1).
        /// </summary>
        private static CGColor ColourFromUInt(uint i)
        {
           return new CGColor(((byte)(i >> 24)) / 255f, ((byte)(i >> 16)) / 255f, ((byte)(i >> 8)) / 255f, ((byte)i) / 255f);
        }

		/// <summary>
		/// Packs the first four colour components into a uint in the same byte order, truncating
		/// each scaled channel. It reads components[3], so the colour must have at least four
		/// components.
		/// </summary>
		private static uint ColourToInt(CGColor colour)
		{
		    var components = colour.Components;
		    return (uint)(components[0] * 255) << 24 |
		           (uint)(components[1] * 255) << 16 |
		           (uint)(components[2] * 255) << 8 |
		           (uint)(components[3] * 255);
		}

		private const string THREAT_OBSTRUCTIONS_COLOUR = "THREAT_OBSTRUCTIONS_COLOUR";
        private static CGColor s_threatObstructionsColour;
        public static CGColor ThreatObstructionsColour
		{
			get { return s_threatObstructionsColour; }
			// Stores the packed colour as an int; the (int) cast keeps the bit pattern, and the
			// static constructor casts it back to uint.
			set { s_threatObstructionsColour = value; SetInt(THREAT_OBSTRUCTIONS_COLOUR, (int)ColourToInt(value)); }
		}

		private const string OBSTRUCTION_ROUTE_PLAN_WIDTH_METRES = "OBSTRUCTION_ROUTE_PLAN_WIDTH_METRES";
		private static float s_obstructionRoutePlanWidthMetres;
		public static float ObstructionRoutePlanWidthMetres
		{
			get { return s_obstructionRoutePlanWidthMetres; }
			set { s_obstructionRoutePlanWidthMetres = value; SetFloat(OBSTRUCTION_ROUTE_PLAN_WIDTH_METRES, value); }
		}

        /// <summary>
        /// Carries the new height rounded to a whole number.
        /// </summary>
        public static event EventHandler<EventArgs<int>> ObstuctionMinHeightSettingChanged;

		private const string OBSTRUCTION_MIN_HEIGHT_METRES = "OBSTRUCTION_MIN_HEIGHT_METRES";

		/// <summary>
		/// Reads the float straight from the store; only the static constructor calls it.
		/// </summary>
		private static float LoadObstructionMinHeightMetres()
		{
			return GetFloat(OBSTRUCTION_MIN_HEIGHT_METRES);
		}

		private static float s_obstructionMinHeightMetres;
		public static float ObstructionMinHeightMetres
		{
			get { return s_obstructionMinHeightMetres; }
			set 
			{ 
				s_obstructionMinHeightMetres = value; 
				SetFloat(OBSTRUCTION_MIN_HEIGHT_METRES, value);
				if (ObstuctionMinHeightSettingChanged != null)
				{
					// Math.Round rounds halves to even, so 44.5 m is reported as 44 and 45.5 m as
					// 46.
					ObstuctionMinHeightSettingChanged(typeof(SettingsManager), new EventArgs<int>((int)Math.Round(value)));
				}
			}
		}

		private const string OBSTRUCTION_ALERT_FLASH_SCREEN = "OBSTRUCTION_ALERT_FLASH_SCREEN";
		private static bool s_obstructionAlertFlashScreen;
		public static bool ObstructionsAlertFlashScreen
		{
			get { return s_obstructionAlertFlashScreen; }
			set { s_obstructionAlertFlashScreen = value; SetBoolean(OBSTRUCTION_ALERT_FLASH_SCREEN, value); }
		}

		private const string OBSTRUCTION_ALERT_CONE_ANGLE_DEGREES = "OBSTRUCTION_ALERT_CONE_ANGLE_DEGREES";
		private static int s_obstructionAlertConeAngleDegrees;
		public static int ObstructionAlertConeAngleDegrees
		{
			get { return s_obstructionAlertConeAngleDegrees; }
			set { s_obstructionAlertConeAngleDegrees = value; SetInt(OBSTRUCTION_ALERT_CONE_ANGLE_DEGREES, value); }
		}

		private const string OBSTRUCTION_ALERT_CONE_MIN_WIDTH = "OBSTRUCTION_ALERT_CONE_MIN_WIDTH";
		private static float s_obstructionAlertConeMinWidthMetres;
		public static float ObstructionAlertConeMinWidthMetres
		{
			get { return s_obstructionAlertConeMinWidthMetres; }
			set { s_obstructionAlertConeMinWidthMetres = value; SetFloat(OBSTRUCTION_ALERT_CONE_MIN_WIDTH, value); }
		}

		private const string OBSTRUCTION_THREAT_INDICATOR_ENABLED = "OBSTRUCTION_THREAT_INDICATOR_ENABLED";
		private static bool s_obstructionThreatIndicatorEnabled;
		public static bool ObstructionThreatIndicatorEnabled
		{
			get { return s_obstructionThreatIndicatorEnabled; }
			set { s_obstructionThreatIndicatorEnabled = value; SetBoolean(OBSTRUCTION_THREAT_INDICATOR_ENABLED, value); }
		}

		private const string OBSTRUCTION_CONE_OF_INFLUENCE_SHOW = "OBSTRUCTION_CONE_OF_INFLUENCE_SHOW";
		private static bool s_obstructionConeOfInfluenceShow;
		public static bool ObstructionConeOfInfluenceShow
		{
			get { return s_obstructionConeOfInfluenceShow; }
			set { s_obstructionConeOfInfluenceShow = value; SetBoolean(OBSTRUCTION_CONE_OF_INFLUENCE_SHOW, value); }
		}

		private const string SHOW_VECTOR_LABELS = "SHOW_VECTOR_LABELS";
		private static bool s_showVectorLabels;
		public static bool ShowVectorLabels
		{
			get { return s_showVectorLabels; }
			set { SetBoolean(SHOW_VECTOR_LABELS, s_showVectorLabels = value); }
		}

		private const string SEARCH_MAX_RADIUS = "SEARCH_MAX_RADIUS";
		private static float s_searchMaxRadiusMetres;
		public static float SearchMaxRadiusMetres
		{
			get { return s_searchMaxRadiusMetres; }
			set { s_searchMaxRadiusMetres = value; SetFloat(SEARCH_MAX_RADIUS, value); }
		}

		private const string SHOW_BREADCRUMBS = "SHOW_BREADCRUMBS";
		private static bool s_showBreadcrumbs;
		public static bool ShowBreadcrumbs
		{
			get { return s_showBreadcrumbs; }
			set { SetBoolean(SHOW_BREADCRUMBS, s_showBreadcrumbs = value); }
		}

		private const string SHOW_BREADCRUMBLINES = "SHOW_BREADCRUMBLINES";
		private static bool s_showBreadcrumbLines;
		public static bool ShowBreadcrumbLines
		{
			get { return s_showBreadcrumbLines; }
			set { SetBoolean(SHOW_BREADCRUMBLINES, s_showBreadcrumbLines = value); }
		}

		private const string TRANSMIT_CURRENT_LOCATION_MINIMUM_INTERVAL = "TRANSMIT_CURRENT_LOCATION_MINIMUM_INTERVAL";
		private static int s_transmitCurrentLocationMinimumInterval;
		public static int TransmitCurrentLocationMinimumInterval
		{
			get { return s_transmitCurrentLocationMinimumInterval; }
			set { SetInt(TRANSMIT_CURRENT_LOCATION_MINIMUM_INTERVAL, s_transmitCurrentLocationMinimumInterval = value); }
		}

		#region Mission Timer

		private const string MISSION_TIMER_ENABLED = "MISSION_TIMER_ENABLED";

		/// <summary>
		/// Read through to the store each time, like the start time below.
		/// </summary>
		public static bool MissionTimerEnabled
		{
			get { return GetBoolean(MISSION_TIMER_ENABLED); }
			set { SetBoolean(MISSION_TIMER_ENABLED, value); }
		}

		private const string MISSION_TIMER_START_TIME = "MISSION_TIMER_START_TIME";
		/// <summary>
		/// Stored in the UTC date-and-time format; the getter throws on a malformed stored string.
		/// </summary>
		public static DateTime MissionTimerMissionStartTime
		{
			get { return GetDateTime(MISSION_TIMER_START_TIME); }
			set { SetDateTime(MISSION_TIMER_START_TIME, value); }
		}

		private const string MISSION_TIMER_SHOW_LOCAL_TIME = "MISSION_TIMER_SHOW_LOCAL_TIME";
		private static bool s_missionTimerLocalTime;
		public static bool MissionTimerLocalTime
		{
			get { return s_missionTimerLocalTime; }
			set { SetBoolean(MISSION_TIMER_SHOW_LOCAL_TIME, s_missionTimerLocalTime = value); }
		}


		#endregion

		private const string VECTOR_MODE = "VECTOR_MODE";

		public static bool VectorMode
		{
			get
			{
				return GetBoolean(VECTOR_MODE);
			}
			set
			{
				SetBoolean(VECTOR_MODE, value);
			}
		}

		/// <summary>
		/// Fixed at 1.5 statute miles in code.
		/// </summary>
		public static Distance MinWaypointDetectionDistance
		{
			get
			{
				return new Distance(1.5f, DistanceUnit.StatuteMiles);
			}
		}

		private const string CIRCLE_OF_UNCERTAINTIY = "CIRCLE_OF_UNCERTAINTIY";
		private static int s_circleOfUncertainty;
		public static int CircleOfUncertainty
		{
			get { return s_circleOfUncertainty; }
			set { s_circleOfUncertainty = value; SetFloat(CIRCLE_OF_UNCERTAINTIY, value); }
		}

		private const string SHOW_MAP_ANNOTATIONS = "SHOW_MAP_ANNOTATIONS";
		private static bool s_showMapAnnotations;
		public static bool ShowMapAnnotations
		{
			get { return s_showMapAnnotations; }
			set { s_showMapAnnotations = value; SetBoolean(SHOW_MAP_ANNOTATIONS, value); }
		}

		private const string SHOW_PITCH_MAP = "SHOW_PITCH_MAP";

		public static bool ShowPitchMaps
		{
			get { return GetBoolean(SHOW_PITCH_MAP); }
			set { SetBoolean(SHOW_PITCH_MAP, value); }
		}

		private const string SHOW_PITCH_MAP_TITLE = "SHOW_PITCH_MAP_TITLE";
		public static bool ShowPitchMapTitle
		{
			get
			{
				return GetBoolean(SHOW_PITCH_MAP_TITLE);
			}
			set
			{
				SetBoolean(SHOW_PITCH_MAP_TITLE, value);
			}
		}

		private const string SHOW_PITCH_MAP_ANNOTATIONS = "SHOW_PITCH_MAP_ANNOTATIONS";
		public static bool ShowPitchMapAnnotations
		{
			get
			{
				return GetBoolean(SHOW_PITCH_MAP_ANNOTATIONS);
			}
			set
			{
				SetBoolean(SHOW_PITCH_MAP_ANNOTATIONS, value);
			}
		}

		/// <summary>
		/// The key string has no underscores, unlike its constant name; keep it as is to keep
		/// stored values.
		/// </summary>
		private const string PITCH_MAP_DRAGPOINT = "PITCHMAPDRAGPOINT";
		private static PitchMapDragPoint s_pitchMapdragPoint;
		public static PitchMapDragPoint PitchMapDragPoint
		{
			get { return s_pitchMapdragPoint; }
			set { s_pitchMapdragPoint = value; SetInt(PITCH_MAP_DRAGPOINT, (int)value); }
		}

		private const string GOOGLE_MAPS_SHOWS_TRAFFIC = "GOOGLE_MAPS_SHOWS_TRAFFIC";
		private static bool s_googleMapsShowsTraffic;
		public static bool GoogleMapsShowsTraffic
		{
			get { return s_googleMapsShowsTraffic; }
			set { SetBoolean(GOOGLE_MAPS_SHOWS_TRAFFIC, s_googleMapsShowsTraffic = value); }
		}

		private const string SHOW_ORBAT_DEBUG_INFO = "SHOW_ORBAT_DEBUG_INFO";
		private static bool s_showOrbatDebugInfo;
		public static bool ShowOrbatDebugInfo
		{
			get { return s_showOrbatDebugInfo; }
			set { SetBoolean(SHOW_ORBAT_DEBUG_INFO, s_showOrbatDebugInfo = value); }
		}

		private const string ORBAT_RGB_COLOUR = "ORBAT_RGB_COLOUR";
		private static bool s_orbatRgbColour;
		public static bool OrbatRgbColour
		{
			get { return s_orbatRgbColour; }
			set { SetBoolean(ORBAT_RGB_COLOUR, s_orbatRgbColour = value); }
		}

		private const string AIR_TRAFFIC_MODE = "AIR_TRAFFIC_MODE";
		private static bool s_airTrafficMode;
        public static event EventHandler<EventArgs> AirTrafficModeChanged;
        /// <summary>
        /// The setter stores the value, then raises AirTrafficModeChanged with the new bool as the
        /// sender, even when the value is unchanged.
        /// </summary>
        public static bool AirTrafficMode
		{
			get { return s_airTrafficMode; }
			set { SetBoolean(AIR_TRAFFIC_MODE, s_airTrafficMode = value); AirTrafficModeChanged?.Invoke(s_airTrafficMode, new EventArgs()); }
		}

		private const string AIR_TRAFFIC_ALTITUDE_FILTER = "AIR_TRAFFIC_ALTITUDE_FILTER";
		private static int s_airTrafficAltitudeFilter;
		public static int AirTrafficAltitudeFilter
		{
			get { return s_airTrafficAltitudeFilter; }
			set { s_airTrafficAltitudeFilter = value; SetInt(AIR_TRAFFIC_ALTITUDE_FILTER, value); }
		}

		private const string AIR_TRAFFIC_SHOW_ICONS = "AIR_TRAFFIC_SHOW_ICONS";
		private static bool s_airTrafficShowIcons;
		public static bool AirTrafficShowIcons
		{
			get { return s_airTrafficShowIcons; }
			set { s_airTrafficShowIcons = value; SetBoolean(AIR_TRAFFIC_SHOW_ICONS, value); }
		}

		private const string AIR_TRAFFIC_SHOW_ID = "AIR_TRAFFIC_SHOW_ID";
		private static bool s_airTrafficShowId;
		public static bool AirTrafficShowId
		{
			get { return s_airTrafficShowId; }
			set { s_airTrafficShowId = value; SetBoolean(AIR_TRAFFIC_SHOW_ID, value); }
		}

		private const string AIR_TRAFFIC_SHOW_SPEED = "AIR_TRAFFIC_SHOW_SPEED";
		private static bool s_airTrafficShowSpeed;
		public static bool AirTrafficShowSpeed
		{
			get { return s_airTrafficShowSpeed; }
			set { s_airTrafficShowSpeed = value; SetBoolean(AIR_TRAFFIC_SHOW_SPEED, value); }
		}

		private const string AIR_TRAFFIC_SHOW_VECTOR = "AIR_TRAFFIC_SHOW_VECTOR";
		private static bool s_airTrafficShowVector;
        public static bool AirTrafficShowVector
		{
			get { return s_airTrafficShowVector; }
			set { s_airTrafficShowVector = value; SetBoolean(AIR_TRAFFIC_SHOW_VECTOR, value); }
		}

		private const string AIR_TRAFFIC_USE_GPS = "AIR_TRAFFIC_USE_GPS";
		private static bool s_airTrafficUseGps;
		public static event EventHandler<EventArgs<bool>> UseAirTrafficGpsChanged;
        /// <summary>
        /// Raises UseAirTrafficGpsChanged with a null sender after storing.
        /// </summary>
        public static bool UseAirTrafficGps
		{
			get { return s_airTrafficUseGps; }
			set { s_airTrafficUseGps = value; SetBoolean(AIR_TRAFFIC_USE_GPS, value); UseAirTrafficGpsChanged?.Invoke(
			    null, new EventArgs<bool>(value)); }
		}

		private static bool s_airTrafficDisplayDisabled;
		public static event EventHandler<EventArgs<bool>> AirTrafficDisplayDisabledChanged;
        /// <summary>
        /// Runtime-only; the static constructor resets it to false, and every assignment raises
        /// AirTrafficDisplayDisabledChanged.
        /// </summary>
        public static bool AirTrafficDisplayDisabled
		{
			get { return s_airTrafficDisplayDisabled; }
			set { s_airTrafficDisplayDisabled = value; AirTrafficDisplayDisabledChanged?.Invoke(
			    null, new EventArgs<bool>(value)); }
		}

		private const string AIR_TRAFFIC_OWNSHIP_FILTER = "AIR_TRAFFIC_OWNSHIP_FILTER";
		private static string s_airTrafficOwnshipFilter;
		public static string AirTrafficOwnshipFilter
		{
			get { return s_airTrafficOwnshipFilter; }
			set { s_airTrafficOwnshipFilter = value; SetString(AIR_TRAFFIC_OWNSHIP_FILTER, value); }
		}

		private static int s_airTrafficAlerts;
        public static event EventHandler<EventArgs<int>> AirTrafficAlertsChanged;
        /// <summary>
        /// A runtime-only counter; the event fires on every assignment.
        /// </summary>
        public static int AirTrafficAlerts
		{
			get { return s_airTrafficAlerts; }
			set { s_airTrafficAlerts = value; AirTrafficAlertsChanged?.Invoke(null, new EventArgs<int>(value)); }
		}

	    /// <summary>
	    /// Runtime-only; Setup assigns it on each launch.
	    /// </summary>
	    public static int XPlanePort { get; set; }

		private const string ROAD_ROUTE_IN_GROUND_MODE = "ROAD_ROUTE_IN_GROUND_MODE";
		private static bool s_roadRouteInGroundMode;
        public static bool RoadRouteInGroundMode
		{
			get { return s_roadRouteInGroundMode; }
			set { SetBoolean(ROAD_ROUTE_IN_GROUND_MODE, s_roadRouteInGroundMode = value); }
		}

		private const string ORBAT_TIMEOUT = "ORBAT_TIMEOUT";
		private static int s_orbatTimeout;
        public static int OrbatTimeout
		{
			get { return s_orbatTimeout; }
			set { SetInt(ORBAT_TIMEOUT, s_orbatTimeout = value); }
		}

		private const string ORBAT_SHOW_IDS = "ORBAT_SHOW_IDS";
		private static bool s_orbatShowIds;
        public static bool OrbatShowIds
		{
			get { return s_orbatShowIds; }
			set { SetBoolean(ORBAT_SHOW_IDS, s_orbatShowIds = value); }
		}

		private const string ORBAT_AWES_MODE = "ORBAT_AWES_MODE";
		private static bool s_orbatAwesMode;
        public static bool OrbatAwesMode
		{
			get { return s_orbatAwesMode; }
			set { SetBoolean(ORBAT_AWES_MODE, s_orbatAwesMode = value); }
		}

		private const string IDENTIFIER = "IDENTIFIER";
		private static Guid s_identifier;
		/// <summary>
		/// The getter returns the Guid made in the static constructor; only this setter persists
		/// it, in its string form.
		/// </summary>
		public static Guid Identifier
		{
			get { return s_identifier; }
			set { SetString(IDENTIFIER, (s_identifier = value).ToString()); }
		}

	    /// <summary>
	    /// Runtime-only; not stored.
	    /// </summary>
	    public static int ThunderCloudSupergroupId { get; set; }
		private static bool _isSuperuser;
		public static event EventHandler SuperuserStatusChanged;

		/// <summary>
		/// Runtime-only. SuperuserStatusChanged fires on every assignment, changed or not, and
		/// UserType reads this flag.
		/// </summary>
		public static bool ThunderCloudSuperuser
		{
			get { return _isSuperuser; }
			set { _isSuperuser = value; SuperuserStatusChanged?.Invoke(null, new EventArgs()); }			
		}

		private const string THUNDERCLOUD_ORGANISATION_ID = "THUNDERCLOUD_ORGANISATION_ID";
		private static string s_thunderCloudOrganisationId;
		public static string ThunderCloudOrganisationId
		{
			get { return s_thunderCloudOrganisationId; }
            set { SetString(THUNDERCLOUD_ORGANISATION_ID, s_thunderCloudOrganisationId = value); }
        }

		private const string THUNDERCLOUD_GROUP_NAME = "THUNDERCLOUD_GROUP_NAME";
		private static string s_thunderCloudGroupName;
		public static string ThunderCloudGroupName
		{
			get { return s_thunderCloudGroupName; }
			// Null becomes an empty string before it is stored.
			set { if (value == null) 
				value = "";
				SetString(THUNDERCLOUD_GROUP_NAME, s_thunderCloudGroupName = value); }
		}

		/// <summary>
		/// Strips a trailing "-dwg", matched case-insensitively, so "Alpha-DWG" becomes "Alpha";
		/// the 4 is the length of that suffix. Other names pass unchanged.
		/// </summary>
		public static string ThunderCloudGroupFriendlyName
		{
			get
			{
				if (ThunderCloudGroupName != null && 
					ThunderCloudGroupName.EndsWith("-dwg",StringComparison.InvariantCultureIgnoreCase))
					return ThunderCloudGroupName.Substring(0, ThunderCloudGroupName.Length - 4);
				return ThunderCloudGroupName;
			}
		}

        private const string SHOW_DATA_READOUT_BESIDE_AIRCRAFT_ICON = "SHOW_DATA_READOUT_BESIDE_AIRCRAFT_ICON";
		private static bool s_showDataReadoutBesideAircraftIcon;

		public static bool ShowDataReadoutBesideAircraftIcon
		{
			get { return s_showDataReadoutBesideAircraftIcon; }
			set { SetBoolean(SHOW_DATA_READOUT_BESIDE_AIRCRAFT_ICON, s_showDataReadoutBesideAircraftIcon = value); }
		}

		private const string SHOW_ROUTE_LEG_DATA_LABELS = "SHOW_ROUTE_LEG_DATA_LABELS";
		private static bool s_showRouteLegDataLabels;

		public static bool ShowRouteLegDataLabels
		{
			get { return s_showRouteLegDataLabels; }
			set { SetBoolean(SHOW_ROUTE_LEG_DATA_LABELS, s_showRouteLegDataLabels = value); }
		}

		private const string USE_TIME_FOR_ROUTE_LEG_DATA_LABELS = "USE_TIME_FOR_ROUTE_LEG_DATA_LABELS";
		private static bool s_useTimeForRouteLegDataLabels;

		public static bool UseTimeForRouteLegDataLabels
		{
			get { return s_useTimeForRouteLegDataLabels; }
			set { SetBoolean(USE_TIME_FOR_ROUTE_LEG_DATA_LABELS, s_useTimeForRouteLegDataLabels = value); }
		}

		private const string USE_HEADING_FOR_ROUTE_LEG_DATA_LABELS = "USE_HEADING_FOR_ROUTE_LEG_DATA_LABELS";
		private static bool s_useHeadingForRouteLegDataLabels;

		public static bool UseHeadingForRouteLegDataLabels
		{
			get { return s_useHeadingForRouteLegDataLabels; }
			set { SetBoolean(USE_HEADING_FOR_ROUTE_LEG_DATA_LABELS, s_useHeadingForRouteLegDataLabels = value); }
		}

		private const string ROUTE_TRANSPARENCY = "ROUTE_TRANSPARENCY";
		private static float s_routeTransparency;   

		public static float RouteTransparency
		{
			get { return s_routeTransparency; }
			set { SetFloat(ROUTE_TRANSPARENCY, s_routeTransparency = value); }
		}

		private const string SHOW_USER_LABELS = "SHOW_USER_LABELS";
		private static bool s_showUserLabels;
		public static bool ShowUserLabels
		{
			get { return s_showUserLabels; }
			set { SetBoolean(SHOW_USER_LABELS, s_showUserLabels = value); }
		}

		private const string SHOW_INACTIVE_USERS = "SHOW_INACTIVE_USERS";
		private static bool s_showInactiveUsers;
		public static bool ShowInactiveUsers
		{
			get { return s_showInactiveUsers; }
			set { SetBoolean(SHOW_INACTIVE_USERS, s_showInactiveUsers = value); }
		}

		private const string TRACKED_USER_TRAIL_POINTS = "TRACKED_USER_TRAIL_POINTS";
		private static int s_trackedUserTrailPoints;
        public static int TrackedPeerTrailPoints
		{
			get { return s_trackedUserTrailPoints; }
			set { SetInt(TRACKED_USER_TRAIL_POINTS, s_trackedUserTrailPoints = value); }
		}

		private const string HIDE_AIRSPACE_WARNINGS = "HIDE_AIRSPACE_WARNINGS";
		private static bool s_hideAirspaceWarnings;
		public static bool HideAirspaceWarnings
		{
			get { return s_hideAirspaceWarnings; }
			set { SetBoolean(HIDE_AIRSPACE_WARNINGS, s_hideAirspaceWarnings = value); }
		}

        private const string USE_UDP_LOCATION = "USE_UDP_LOCATION";
	    private static bool s_udpLocation;
        [Obsolete]
	    public static bool UseUdpLocationTracking
        {
            get { return s_udpLocation; }
            set { SetBoolean(USE_UDP_LOCATION, s_udpLocation = value); }
        }

        private const string SNAP_TO = "SNAP_TO";
	    private static bool s_snapTo;
        public static bool SnapTo
        {
            get { return s_snapTo; }
            set { SetBoolean(SNAP_TO, s_snapTo = value); }
        }

	    private const string Enable_Drag_MultipleItems = "ENABLE_DRAG_MULTIPLEITEMS";
	    public static bool EnableDragMultipleItems
	    {
            // Read through to the store each time.
            get { return GetBoolean(Enable_Drag_MultipleItems); }
            set { SetBoolean(Enable_Drag_MultipleItems, value); }
	    }

        private const string NOTAM_ROUTE_BRIEF_WIDTH = "NOTAM_ROUTE_BRIEF_WIDTH";
        private static Distance s_notamRouteBriefWidth;
        public static Distance NotamRouteBriefWidth
        {
            get { return s_notamRouteBriefWidth; }
            // The Distance is cached as given and stored as float metres; after a restart it is
            // rebuilt from metres.
            set { SetFloat(NOTAM_ROUTE_BRIEF_WIDTH, (s_notamRouteBriefWidth = value).Metres); }
        }

        private const string NEARBY_NOTAMS_RADIUS = "NEARBY_NOTAMS_RADIUS";
        private static Distance s_nearbyNotamsRadius;
        public static Distance NearbyNotamsRadius
        {
            get { return s_nearbyNotamsRadius; }
            set { SetFloat(NEARBY_NOTAMS_RADIUS, (s_nearbyNotamsRadius = value).Metres); }
        }

        private const string WEATHER_ROUTE_BRIEF_WIDTH = "WEATHER_ROUTE_BRIEF_WIDTH";
        private static Distance s_weatherRouteBriefWidth;
        public static Distance WeatherRouteBriefWidth
        {
            get { return s_weatherRouteBriefWidth; }
            set { SetFloat(WEATHER_ROUTE_BRIEF_WIDTH, (s_weatherRouteBriefWidth = value).Metres); }
        }

        private const string NEARBY_WEATHER_RADIUS = "NEARBY_WEATHER_RADIUS";
        private static Distance s_nearbyWeatherRadius;
        public static Distance NearbyWeatherRadius
        {
            get { return s_nearbyWeatherRadius; }
            set { SetFloat(NEARBY_WEATHER_RADIUS, (s_nearbyWeatherRadius = value).Metres); }
        }

        /// <summary>
        /// The key string starts with NEARBY_, unlike the constant name; the string value is what
        /// is stored.
        /// </summary>
        private const string WIND_SPEED_OFFLINE = "NEARBY_WIND_SPEED_OFFLINE";
        private static float s_windSpeedOfflineKnots;
        public static float WindSpeedOfflineInKnot
        {
            get { return s_windSpeedOfflineKnots; }
            set { SetFloat(WIND_SPEED_OFFLINE, s_windSpeedOfflineKnots = value); }
        }

		/// <summary>
		/// Wraps the knots value as a Speed; assigning converts back to knots before storing.
		/// </summary>
		public static Speed WindSpeedOffline
		{
			get
			{
                return new Speed(WindSpeedOfflineInKnot, SpeedUnit.Knots);
			}
			set
			{
			    WindSpeedOfflineInKnot = (float) value.Knots;
			}
		}

        private const string WIND_DIRECTION_OFFLINE = "NEARBY_WIND_DIRECTION_OFFLINE";
		private static Bearing s_windDirectionOffline;
		public static Bearing WindDirectionOffline
		{
			get { return s_windDirectionOffline; }
			// Stored as float degrees.
			set { SetFloat(WIND_DIRECTION_OFFLINE, (s_windDirectionOffline = value).Degrees); }
		}

	    /// <summary>
	    /// Fixed at 2.5 hours, which is 150 minutes.
	    /// </summary>
	    public static TimeSpan MaxMetarAge
	    {
	        get { return TimeSpan.FromHours(2.5); }
	    }

        private const string HIDE_NAVIGATION_EXPIRY_WARNING = "HIDE_NAVIGATION_EXPIRY_WARNING";

        private static bool s_hideNavigationExpiryWarning;

        public static bool HideNavigationExpiryWarning
        {
            get { return s_hideNavigationExpiryWarning; }
            set { SetBoolean(HIDE_NAVIGATION_EXPIRY_WARNING, s_hideNavigationExpiryWarning = value); }
        }

		private const string REMEMBER_LAST_CHECKLIST_POSITION = "REMEMBER_LAST_CHECKLIST_POSITION";

		private static bool s_rememberLastChecklistPosition;

		public static bool RememberLastChecklistPosition
		{
			get { return s_rememberLastChecklistPosition; }
			set { SetBoolean(REMEMBER_LAST_CHECKLIST_POSITION, s_rememberLastChecklistPosition = value); }
		}

		private const string MAGNETIC = "MAGNETIC";

		private static bool s_magnetic;

		public static bool Magnetic
		{
			get { return s_magnetic; }
			set { SetBoolean(MAGNETIC, s_magnetic = value); }
		}

		private const string SHOW_LARGE_BUTTONS_SIDE_TAB = "SHOW_LARGE_BUTTONS_SIDE_TAB";

	    private static bool s_showLargeButtonsSideTab;

		public static bool ShowLargeButtonsSideTab
		{
			get { return s_showLargeButtonsSideTab; }
			set { SetBoolean(SHOW_LARGE_BUTTONS_SIDE_TAB, s_showLargeButtonsSideTab = value); }
		}

        private const string SHOW_ONLY_ICAO_AIRFIELDS = "SHOW_ONLY_ICAO_AIRFIELDS";

        private static bool s_showOnlyIcaoAirfields;

        public static bool ShowOnlyIcaoAirfields
        {
            get { return s_showOnlyIcaoAirfields; }
            set { SetBoolean(SHOW_ONLY_ICAO_AIRFIELDS, s_showOnlyIcaoAirfields = value); }
        }

		private const string ACTIVE_LEFT_SIDE_TABS = "ACTIVE_LEFT_SIDE_TABS";

		/// <summary>
		/// Stored as newline-separated ints. An empty or missing value returns a new int[0], a
		/// fixed-size array, so calling Add on that result throws NotSupportedException; assign a
		/// new list instead. Any non-numeric line makes int.Parse throw.
		/// </summary>
		public static IList<int> ActiveLeftSideTabs
		{
			get
			{
				string activeTabs = GetString(ACTIVE_LEFT_SIDE_TABS);
				if (string.IsNullOrEmpty(activeTabs))
					return new int[0];
				return StringArrayFromLinedText(activeTabs).Convert<string, int>(s => int.Parse(s));
			}
			set
			{
				// Converts the ints to strings and joins them with trailing newlines through
				// LinedTextToStringCollection.
				var ints = value.Convert<int, string>(i => i.ToString());
				string s = LinedTextToStringCollection(ints);
				SetString(ACTIVE_LEFT_SIDE_TABS, s);
			}
		}

		private const string ORBAT_FILTER = "ORBAT_FILTER";
		private static string s_orbatFilter;
		public static string OrbatFilter
		{
			get { return s_orbatFilter; }
			set { SetString(ORBAT_FILTER, s_orbatFilter = value); }
		}

		private const string SYSTEM_SETTINGS_PASSWORD = "SYSTEM_SETTINGS_PASSWORD";
		/// <summary>
		/// Stored encrypted. An empty or missing value reads as null, and assigning null or empty
		/// removes the key instead of storing empty text.
		/// </summary>
		public static string SystemSettingsPassword
		{
			get 
			{ 
				var encrypted = GetString(SYSTEM_SETTINGS_PASSWORD);
				if (string.IsNullOrEmpty(encrypted))
					return null;
				return SimpleEncyption.Decrypt(encrypted);
			}
			set 
			{
				if (string.IsNullOrEmpty(value))
				{
					RemoveSetting(SYSTEM_SETTINGS_PASSWORD);
				}
				else
				{
					SetString(SYSTEM_SETTINGS_PASSWORD, SimpleEncyption.Encrypt(value));
				}
			}
		}

		private const string NETWORK_SETTINGS_PASSWORD = "NETWORK_SETTINGS_PASSWORD";
		/// <summary>
		/// Same encryption, null-on-empty reading and removal on empty as SystemSettingsPassword.
		/// </summary>
		public static string NetworkSettingsPassword
		{
			get
			{
				var encrypted = GetString(NETWORK_SETTINGS_PASSWORD);
				if (string.IsNullOrEmpty(encrypted))
					return null;
				return SimpleEncyption.Decrypt(encrypted);
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					RemoveSetting(NETWORK_SETTINGS_PASSWORD);
				}
				else
				{
					SetString(NETWORK_SETTINGS_PASSWORD, SimpleEncyption.Encrypt(value));
				}
			}
		}

		private const string ADVANCED_SETTINGS_PASSWORD = "ADVANCED_SETTINGS_PASSWORD";
		/// <summary>
		/// Same handling again; the ACANS preset clears it and the MOSAIC preset sets it.
		/// </summary>
		public static string AdvancedSettingsPassword
		{
			get
			{
				var encrypted = GetString(ADVANCED_SETTINGS_PASSWORD);
				if (string.IsNullOrEmpty(encrypted))
					return null;
				return SimpleEncyption.Decrypt(encrypted);
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					RemoveSetting(ADVANCED_SETTINGS_PASSWORD);
				}
				else
				{
					SetString(ADVANCED_SETTINGS_PASSWORD, SimpleEncyption.Encrypt(value));
				}
			}
		}

		private const string DRAW_WAYPOINT_FUEL_CIRCLES = "DRAW_WAYPOINT_FUEL_CIRCLES";
		private static bool s_drawWaypointFuelCircles;
		public static bool DrawWaypointFuelCircles
		{
			get { return s_drawWaypointFuelCircles; }
			set { SetBoolean(DRAW_WAYPOINT_FUEL_CIRCLES, s_drawWaypointFuelCircles = value); }
		}

        private const string ACTIVE_SEARCHABLE_ITEMS = "ACTIVE_SEARCHABLE_ITEMS";

        /// <summary>
        /// Same newline-separated int format as ActiveLeftSideTabs; Setup writes SearchFilterType
        /// values as ints.
        /// </summary>
        public static IList<int> ActiveSearchableItems
        {
            get
            {
                string activeItems = GetString(ACTIVE_SEARCHABLE_ITEMS);
                if (string.IsNullOrEmpty(activeItems))
                    return new int[0];
                return StringArrayFromLinedText(activeItems).Convert<string, int>(s => int.Parse(s));
            }
            set
            {
                var ints = value.Convert<int, string>(i => i.ToString());
                string s = LinedTextToStringCollection(ints);
                SetString(ACTIVE_SEARCHABLE_ITEMS, s);
            }
        }

        private const string ACTIVE_ROUTE_BRIEFING_LEG_COLUMNS = "ACTIVE_ROUTE_BRIEFING_LEG_COLUMNS";

        /// <summary>
        /// Same format; Setup seeds columns 1 through 8.
        /// </summary>
        public static IList<int> ActiveRouteBriefingLegColumns
        {
            get
            {
                string activeItems = GetString(ACTIVE_ROUTE_BRIEFING_LEG_COLUMNS);
                if (string.IsNullOrEmpty(activeItems))
                    return new int[0];
                return StringArrayFromLinedText(activeItems).Convert<string, int>(s => int.Parse(s));
            }
            set
            {
                var ints = value.Convert<int, string>(i => i.ToString());
                string s = LinedTextToStringCollection(ints);
                SetString(ACTIVE_ROUTE_BRIEFING_LEG_COLUMNS, s);
            }
        }

        private const string FADE_BETWEEN_TILE_SETS = "FADE_BETWEEN_TILE_SETS";
        /// <summary>
        /// A public cache field; writing it directly bypasses the store.
        /// </summary>
        public static bool s_fadeBetweenTileSets;
        public static bool FadeBetweenTileSets
        {
            get { return s_fadeBetweenTileSets; }
            set { SetBoolean(FADE_BETWEEN_TILE_SETS, s_fadeBetweenTileSets = value); }
        }

        private const string WEB_FEED_URL1 = "WEB_FEED_URL1";

        /// <summary>
        /// Null or empty removes the key, so the getter then returns what GetString gives for an
        /// absent key; the other feed and bullseye text setters below work the same way.
        /// </summary>
        public static string WebFeedUrl1
        {
            get { return GetString(WEB_FEED_URL1); }
            set
            {
                if (string.IsNullOrEmpty(value)) RemoveSetting(WEB_FEED_URL1);
                else SetString(WEB_FEED_URL1, value);
            }
        }

        private const string WEB_FEED_ENABLED1 = "WEB_FEED_ENABLED1";

        /// <summary>
        /// Setup case 30 turns both feed flags off.
        /// </summary>
        public static bool WebFeedEnabled1
        {
            get { return GetBoolean(WEB_FEED_ENABLED1); }
            set { SetBoolean(WEB_FEED_ENABLED1, value); }
        }

        private const string WEB_FEED_TITLE1 = "WEB_FEED_TITLE1";

        public static string WebFeedTitle1
        {
            get { return GetString(WEB_FEED_TITLE1); }
            set
            {
                if (string.IsNullOrEmpty(value)) RemoveSetting(WEB_FEED_TITLE1);
                else SetString(WEB_FEED_TITLE1, value);
            }
        }

        private const string WEB_FEED_URL2 = "WEB_FEED_URL2";

        public static string WebFeedUrl2
        {
            get { return GetString(WEB_FEED_URL2); }
            set
            {
                if (string.IsNullOrEmpty(value)) RemoveSetting(WEB_FEED_URL2);
                else SetString(WEB_FEED_URL2, value);
            }
        }

        private const string WEB_FEED_ENABLED2 = "WEB_FEED_ENABLED2";

        public static bool WebFeedEnabled2
        {
            get { return GetBoolean(WEB_FEED_ENABLED2); }
            set { SetBoolean(WEB_FEED_ENABLED2, value); }
        }

        private const string WEB_FEED_TITLE2 = "WEB_FEED_TITLE2";

        public static string WebFeedTitle2
        {
            get { return GetString(WEB_FEED_TITLE2); }
            set
            {
                if (string.IsNullOrEmpty(value)) RemoveSetting(WEB_FEED_TITLE2);
                else SetString(WEB_FEED_TITLE2, value);
            }
        }

        private const string RADIUS_OF_ACTION = "RADIUS_OF_ACTION";
        public static bool ShowRadiusOfAction
        {
            get { return GetBoolean(RADIUS_OF_ACTION); }
            set { SetBoolean(RADIUS_OF_ACTION, value); }
        }

        private const string WEB_VIDEO_FEED_URL = "WEB_VIDEO_FEED_URL";

        public static string WebVideoFeedUrl
        {
            get { return GetString(WEB_VIDEO_FEED_URL); }
            set
            {
                if (string.IsNullOrEmpty(value)) RemoveSetting(WEB_VIDEO_FEED_URL);
                else SetString(WEB_VIDEO_FEED_URL, value);
            }
        }

        private const string SETTINGS_HOME_AIRFIELD = "SETTINGS_HOME_AIRFIELD";

        public static string SettingsHomeAirField
        {
            get { return GetString(SETTINGS_HOME_AIRFIELD); }
            set { SetString(SETTINGS_HOME_AIRFIELD, value); }
        }

        private const string SETTINGS_HOME_AIRFIELD_LAT = "SETTINGS_HOME_AIRFIELD_LAT";

        /// <summary>
        /// Stored as a float; Setup case 37 seeds both coordinates.
        /// </summary>
        public static float HomeAirfieldLat
        {
            get { return GetFloat(SETTINGS_HOME_AIRFIELD_LAT); }
            set { SetFloat(SETTINGS_HOME_AIRFIELD_LAT, value); }
        }

        private const string SETTINGS_HOME_AIRFIELD_LON = "SETTINGS_HOME_AIRFIELD_LON";

        public static float HomeAirfieldLon
        {
            get { return GetFloat(SETTINGS_HOME_AIRFIELD_LON); }
            set { SetFloat(SETTINGS_HOME_AIRFIELD_LON, value); }
        }

        private const string SETTINGS_DASHBOARD_TILES = "SETTINGS_DASHBOARD_TILES";

        public static string SettingsDashboardTiles
        {
            get { return GetString(SETTINGS_DASHBOARD_TILES); }
            set { SetString(SETTINGS_DASHBOARD_TILES, value); }
        }

        private const string BULLSEYE_ON = "BULLSEYE_ON";

        public static bool ShowBullseye
        {
            get { return GetBoolean(BULLSEYE_ON); }
            set { SetBoolean(BULLSEYE_ON, value); }
        }

        private const string BULLSEYE_HEADSUP_DISPLAY_ON = "BULLSEYE_HEADSUP_DISPLAY_ON";

        public static bool ShowBullseyeHeadsUpDisplay
        {
            get { return GetBoolean(BULLSEYE_HEADSUP_DISPLAY_ON); }
            set { SetBoolean(BULLSEYE_HEADSUP_DISPLAY_ON, value); }
        }

        private const string BULLSEYE_LABEL_ON = "BULLSEYE_LABEL_ON";

        public static bool ShowBullseyeLabel
        {
            get { return GetBoolean(BULLSEYE_LABEL_ON); }
            set { SetBoolean(BULLSEYE_LABEL_ON, value); }
        }

        private const string BULLSEYE_LOCATION_LON = "BULLSEYE_LOCATION_LON";

        public static float BullseyeLocationLon
        {
            get { return GetFloat(BULLSEYE_LOCATION_LON); }
            set { SetFloat(BULLSEYE_LOCATION_LON, value); }
        }

        private const string BULLSEYE_LOCATION_LAT = "BULLSEYE_LOCATION_LAT";

        public static float BullseyeLocationLat
        {
            get { return GetFloat(BULLSEYE_LOCATION_LAT); }
            set { SetFloat(BULLSEYE_LOCATION_LAT, value); }
        }

        private const string BULLSEYE_NAME = "BULLSEYE_NAME";

        public static string BullseyeName
        {
            get { return GetString(BULLSEYE_NAME); }
            set
            {
                if (string.IsNullOrEmpty(value)) RemoveSetting(BULLSEYE_NAME);
                else SetString(BULLSEYE_NAME, value);
            }
        }

        private const string BULLSEYE_ENEMY_TARGET = "BULLSEYE_ENEMY_TARGET";

        public static string BullseyeEnemyTarget
        {
            get { return GetString(BULLSEYE_ENEMY_TARGET); }
            set
            {
                if (string.IsNullOrEmpty(value)) RemoveSetting(BULLSEYE_ENEMY_TARGET);
                else SetString(BULLSEYE_ENEMY_TARGET, value);
            }
        }

        private const string BULLSEYE_NUM_CIRCLES = "BULLSEYE_NUM_CIRCLES";

        public static int BullseyeNumCircles
        {
            get { return GetInt(BULLSEYE_NUM_CIRCLES); }
            set { SetInt(BULLSEYE_NUM_CIRCLES, value); }
        }

        private const string BULLSEYE_DIAMETER = "BULLSEYE_DIAMETER";

        public static int BullseyeDiameter
        {
            get { return GetInt(BULLSEYE_DIAMETER); }
            set { SetInt(BULLSEYE_DIAMETER, value); }
        }

        private const string BULLSEYE_LINETHICKNESS = "BULLSEYE_LINETHICKNESS";

        public static int BullseyeLineThickness
        {
            get { return GetInt(BULLSEYE_LINETHICKNESS); }
            set { SetInt(BULLSEYE_LINETHICKNESS, value); }
        }

        private const string BULLSEYE_USE_DASHED_LINE = "BULLSEYE_USE_DASHED_LINE";
        public static bool BullseyeUseDashedLine
        {
            get { return GetBoolean(BULLSEYE_USE_DASHED_LINE); }
            set { SetBoolean(BULLSEYE_USE_DASHED_LINE, value); }
        }

        private const string BULLSEYE_ANGLE = "BULLSEYE_ANGLE";

        public static int BullseyeSectorAngle
        {
            get { return GetInt(BULLSEYE_ANGLE); }
            set { SetInt(BULLSEYE_ANGLE, value); }
        }

        private const string BULLSEYE_COLOR = "BULLSEYE_COLOR";

        /// <summary>
        /// Stored as an int; Setup seeds it with a wrapped negative constant.
        /// </summary>
        public static int BullseyeColor
        {
            get { return GetInt(BULLSEYE_COLOR); }
            set { SetInt(BULLSEYE_COLOR, value); }
        }

        private const string RULER_MEASURE_LOCATION = "RULER_MEASURE_LOCATION";

        public static string RulerMeasureLocation
        {
            get { return GetString(RULER_MEASURE_LOCATION); }
            set { SetString(RULER_MEASURE_LOCATION, value); }
        }

        private const string PRINT_FORMAT = "PRINT_FORMAT";

        public static string PrintFormat
        {
            get { return GetString(PRINT_FORMAT); }
            set { SetString(PRINT_FORMAT, value); }
        }

        private const string PRINT_BUTTON_ENABLED = "PRINT_BUTTON_ENABLED";

        public static bool PrintButtonEnabled
        {
            get { return GetBoolean(PRINT_BUTTON_ENABLED); }
            set { SetBoolean(PRINT_BUTTON_ENABLED, value); }
        }

        private const string PRINT_LAYOUT_ON = "PRINT_LAYOUT_ON";

        public static bool PrintLayoutOn
        {
            get { return GetBoolean(PRINT_LAYOUT_ON); }
            set { SetBoolean(PRINT_LAYOUT_ON, value); }
        }

        private const string RHD_STARTUP_TAB = "RHD_STARTUP_TAB";

        public static string RHDStartupTab
        {
            get { return GetString(RHD_STARTUP_TAB); }
            set { SetString(RHD_STARTUP_TAB, value); }
        }

        private const string HIDE_RUNWAYHD_DASHBOARD = "HIDE_RUNWAYHD_DASHBOARD";

        public static bool HideRunwayHDDashboard
        {
            get { return GetBoolean(HIDE_RUNWAYHD_DASHBOARD); }
            set { SetBoolean(HIDE_RUNWAYHD_DASHBOARD, value); }
        }

		private const string SHOW_ONSCREEN_HINTS_FOR_DATA_ENTRY = "SHOW_ONSCREEN_HINTS_FOR_DATA_ENTRY";

		public static bool ShowOnscreenHints
		{
			get { return GetBoolean(SHOW_ONSCREEN_HINTS_FOR_DATA_ENTRY); }
			set { SetBoolean(SHOW_ONSCREEN_HINTS_FOR_DATA_ENTRY, value); }
		}

        private const string TIME_ON_TARGET = "TIME_ON_TARGET";

        public static event EventHandler<EventArgs<bool>> TimeOnTargetChanged;
        /// <summary>
        /// The setter stores the value, then raises TimeOnTargetChanged with
        /// typeof(SettingsManager) as the sender, changed or not.
        /// </summary>
        public static bool TimeOnTarget
        {
            get { return GetBoolean(TIME_ON_TARGET); }
            set
            {
                SetBoolean(TIME_ON_TARGET, value);
                TimeOnTargetChanged?.Invoke(
                    typeof (SettingsManager), new EventArgs<bool>(value));
            }
        }

        private const string TASKING = "TASKING_FEATURE";

        public static event EventHandler<EventArgs<bool>> TaskingFeatureChanged;
        /// <summary>
        /// Same store-then-raise pattern as TimeOnTarget.
        /// </summary>
        public static bool TaskingFeature
        {
            get { return GetBoolean(TASKING); }
            set
            {
                SetBoolean(TASKING, value);
                TaskingFeatureChanged?.Invoke(typeof (SettingsManager), new EventArgs<bool>(value));
            }
        }

        private const string MANUAL_WPT = "MANUAL_WPT";

        public static event EventHandler<EventArgs<bool>> ManualWaypointSelectionChanged;

        /// <summary>
        /// Same store-then-raise pattern as TimeOnTarget.
        /// </summary>
        public static bool ManualWaypointSelection
        {
            get { return GetBoolean(MANUAL_WPT); }
            set
            {
                SetBoolean(MANUAL_WPT, value);
                ManualWaypointSelectionChanged?.Invoke(typeof (SettingsManager), new EventArgs<bool>(value));
            }
        }

        private const string TOT_DELTA_IS_TIME = "TOT_DELTA_IS_TIME";

        public static bool TotDeltaIsTime
        {
            get { return GetBoolean(TOT_DELTA_IS_TIME); }
            set { SetBoolean(TOT_DELTA_IS_TIME, value); }
        }

        private const string IRIDIUM_WAYPOINTS = "IRIDIUM_WAYPOINTS";
        private static bool s_sendWaypointsToIridium;

        public static bool SendWaypointsToIridium
        {
            get { return s_sendWaypointsToIridium; }
            set { SetBoolean(IRIDIUM_WAYPOINTS, s_sendWaypointsToIridium = value); }
        }

        private const string SHOW_VEHICLE_IMAGE_ICON = "SHOW_VEHICLE_IMAGE_ICON";

        public static bool ShowAircraftOrVehicleImageIcon
        {
            get { return GetBoolean(SHOW_VEHICLE_IMAGE_ICON); }
            set
            {
                SetBoolean(SHOW_VEHICLE_IMAGE_ICON, value);
            }
        }

	    private const string ENABLE_GEOFENCES = "ENABLE_GEOFENCES";
	    private static bool s_enableGeofences;
	    [Obsolete]
	    public static bool EnableGeofences
	    {
	        get { return s_enableGeofences; }
	        set { s_enableGeofences = value; SetBoolean(ENABLE_GEOFENCES, value); }
	    }

	    /// <summary>
	    /// The key string differs in case from the constant name; keep the string to keep stored
	    /// values.
	    /// </summary>
	    private const string HIDE_GEOFENCES_Hatching = "Hide_GEOFENCES_HATCHING";
		private static bool s_hideGeofenceHatching;
	    public static bool HideGeofencesHatching
	    {
	        get { return s_hideGeofenceHatching; }
	        set { s_hideGeofenceHatching = value; SetBoolean(HIDE_GEOFENCES_Hatching, value); }
	    }

        private const string WAYPOINT_ENTRY_COORD_FORMAT = "WAYPOINT_ENTRY_COORD_FORMAT";
        private static int s_waypointEntryCoordiateFormat;

		public static int WaypointEntryCoordiateFormat
		{
			get { return GetInt(WAYPOINT_ENTRY_COORD_FORMAT); ; }
            set { s_waypointEntryCoordiateFormat = value; SetInt(WAYPOINT_ENTRY_COORD_FORMAT, value); }
		}


        private const string MIN_SAFE_ALTITUDE_SEARCH_RADIUS = "MIN_SAFE_ALTITUDE_SEARCH_RADIUS";
        private static Distance s_MSASearchRadius;
        public static Distance MSASearchRadius
        {
            get { return s_MSASearchRadius; }
            set { SetFloat(MIN_SAFE_ALTITUDE_SEARCH_RADIUS, (s_MSASearchRadius = value).Metres); }
        }

        private const string MIN_SAFE_ALTITUDE_ENROUTE_CHECK_WIDTH = "MIN_SAFE_ALTITUDE_ENROUTE_CHECK_WIDTH";
        private static Distance s_MSAEnrouteCheckWidth;
        public static Distance MSAEnrouteCheckWidth
        {
            get { return s_MSAEnrouteCheckWidth; }
            set { SetFloat(MIN_SAFE_ALTITUDE_ENROUTE_CHECK_WIDTH, (s_MSAEnrouteCheckWidth = value).Metres); }
        }


        private const string MIN_SAFE_ALTITUDE_SAFETY_NET_ALLOWANCE = "MIN_SAFE_ALTITUDE_SAFETY_NET_ALLOWANCE";
        private static Distance s_MSASafetyNetAllowance;
        /// <summary>
        /// Accepts only values of at least 999.9999 ft; a smaller value such as 500 ft is ignored
        /// without error and leaves both the cache and the store unchanged.
        /// </summary>
        public static Distance MSASafetyNetAllowance
        {
            get { return s_MSASafetyNetAllowance; }
            set
            {
                if (value.Feet >= 999.9999)
                {
                    SetFloat(MIN_SAFE_ALTITUDE_SAFETY_NET_ALLOWANCE, (s_MSASafetyNetAllowance = value).Metres);
                }
            }
        }

        private const string DRAW_MovingPOI_30MIN_PREDICTION_LINE = "DRAW_MOVING_POI_30MIN_PREDICTION_LINE";

        public static bool DrawMovingPOI30minPredictionLine
        {
            get { return GetBoolean(DRAW_MovingPOI_30MIN_PREDICTION_LINE); }
            set { SetBoolean(DRAW_MovingPOI_30MIN_PREDICTION_LINE, value); }
        }

        private const string SETTINGS_CURRENT_FUEL_IN_LITRE = "SETTINGS_CURRENT_FUEL_IN_LITRE";

        public static float CurrentFuelInLitre
        {
            get { return GetFloat(SETTINGS_CURRENT_FUEL_IN_LITRE); }
            set { SetFloat(SETTINGS_CURRENT_FUEL_IN_LITRE, value); }
        }
        
        private const string CUBIC_MODE = "CUBIC_MODE";

        /// <summary>
        /// When on, Setup case 47 switches to the MOSAIC scope and a single left tab.
        /// </summary>
        public static bool CubicMode
        {
            get { return GetBoolean(CUBIC_MODE); }
            set { SetBoolean(CUBIC_MODE, value); }
        }

		private const string TOGGLE_FULLSCREEN_AFTER_X_SECONDS = "TOGGLE_FULLSCREEN_AFTER_X_SECONDS";

		public static bool ToggleFullScreenAfterXSeconds
		{
			get { return GetBoolean(TOGGLE_FULLSCREEN_AFTER_X_SECONDS); }
			set { SetBoolean(TOGGLE_FULLSCREEN_AFTER_X_SECONDS, value); }
		}

		private const string BINGO_FUEL_INITAL_VALUE = "BINGO_FUEL_INITIAL_VALUE";

		public static float BingoFuelInitialValue
		{
			get { return GetFloat(BINGO_FUEL_INITAL_VALUE); }
			set { SetFloat(BINGO_FUEL_INITAL_VALUE, value); }
		}

		private const string NOTAM_UPDATER_URL = "NOTAM_UPDATER_URL";

		/// <summary>
		/// Setup cases 49 and 57 seed this; ReloadNetworkSettings replaces it when
		/// NetworkSettings.Current has a non-blank URL.
		/// </summary>
		public static string NotamUpdaterUrl
		{
			get { return GetString(NOTAM_UPDATER_URL); }
			set { SetString(NOTAM_UPDATER_URL, value); }
		}

		private const string NOTAM_UPDATER_PORT = "NOTAM_UPDATER_PORT";

		/// <summary>
		/// The port is kept as a string.
		/// </summary>
		public static string NotamUpdaterPort
		{
			get { return GetString(NOTAM_UPDATER_PORT); }
			set { SetString(NOTAM_UPDATER_PORT, value); }
		}

        private const string USE_NEW_NOTAM_PARSER = "USE_NEW_NOTAM_PARSER";

        public static bool UseNewNotamParser
        {
            get { return GetBoolean(USE_NEW_NOTAM_PARSER); }
            set { SetBoolean(USE_NEW_NOTAM_PARSER, value); }
        }

        private const string SKIP_TUTORIALS = "SKIP_TUTORIALS";

        public static bool SkipTutorials
        {
            get { return GetBoolean(SKIP_TUTORIALS); }
            set { SetBoolean(SKIP_TUTORIALS, value); }
        }

        private const string USE_SSL = "USE_SSL";

        /// <summary>
        /// Overwritten from NetworkSettings.Current.Ssl on each ReloadNetworkSettings call.
        /// </summary>
        public static bool UseSsl
        {
            get { return GetBoolean(USE_SSL); }
            set { SetBoolean(USE_SSL, value); }
        }
		
        private const string HIDE_PEER_TRACKING_ON_MAP = "HIDE_PEER_TRACKING_ON_MAP";

        public static bool HidePeerTrackingOnMap
        {
            get { return GetBoolean(HIDE_PEER_TRACKING_ON_MAP); }
            set { SetBoolean(HIDE_PEER_TRACKING_ON_MAP, value); }
        }

        private const string OVERRIDE_USER_VEHICLE_ICON = "OVERRIDE_USER_VEHICLE_ICON";

        public static bool OverrideUserVehicleIcon
        {
            get { return GetBoolean(OVERRIDE_USER_VEHICLE_ICON); }
            set { SetBoolean(OVERRIDE_USER_VEHICLE_ICON, value); }
        }

        private const string SHOW_TOUCH_POINTER = "SHOW_TOUCH_POINTER";

        public static bool ShowTouchPointer
        {
            get { return GetBoolean(SHOW_TOUCH_POINTER); }
            set { SetBoolean(SHOW_TOUCH_POINTER, value); }
        }

        private const string SHOW_SEARCH_HISTORY = "SHOW_SEARCH_HISTORY";

        public static bool ShowSearchHistory
        {
            get { return GetBoolean(SHOW_SEARCH_HISTORY); }
            set { SetBoolean(SHOW_SEARCH_HISTORY, value); }
        }

        private const string NUM_SEARCH_HISTORY = "NUM_SEARCH_HISTORY";
        
        public static int NumSearchHistory
        {
            get { return GetInt(NUM_SEARCH_HISTORY); }
            set { SetInt(NUM_SEARCH_HISTORY, value); }
        }

		private const string TRACK_LOCATION_WHILE_IN_BACKGROUND = "TRACK_LOCATION_WHILE_IN_BACKGROUND";

		public static bool TrackLocationWhileInBackground
		{
			get { return GetBoolean(TRACK_LOCATION_WHILE_IN_BACKGROUND); }
			set { SetBoolean(TRACK_LOCATION_WHILE_IN_BACKGROUND, value); }
		}

        private const string MAIN_TABBAR_TAB_ORDER = "MAIN_TABBAR_TAB_ORDER";

        /// <summary>
        /// Same newline-separated int format as the other list settings.
        /// </summary>
        public static IList<int> MainTabbarTabOrder
        {
            get
            {
                string activeTabs = GetString(MAIN_TABBAR_TAB_ORDER);
                if (string.IsNullOrEmpty(activeTabs))
                    return new int[0];
                return StringArrayFromLinedText(activeTabs).Convert<string, int>(s => int.Parse(s));
            }
            set
            {
                var ints = value.Convert<int, string>(i => i.ToString());
                string s = LinedTextToStringCollection(ints);
                SetString(MAIN_TABBAR_TAB_ORDER, s);
            }
        }

        private const string DEVELOPER_MODE = "DEVELOPER_MODE";
		/// <summary>
		/// Persisted, unlike the DevelopmentMode field that DeleteVectorFiles checks.
		/// </summary>
		public static bool DeveloperMode
		{
			get
			{
				return GetBoolean(DEVELOPER_MODE);
			}
			set
			{
				SetBoolean(DEVELOPER_MODE, value);
			}
		}

		private const string SSL_SERVERS = "SSL_SERVERS";
		public static bool ShowSslServers
		{
			get 
			{
				return GetBoolean(SSL_SERVERS);
			}
			set 
			{
				SetBoolean(SSL_SERVERS, value);
			}
		}

        #region THALES

        /// <summary>
        /// True for the ACANS scope without checking the superuser flag; for any other scope it
        /// returns ThunderCloudSuperuser.
        /// </summary>
        public static bool IsAcansOrMosiacSuperuser
        {
            get
            {
                if (AppScope == AppScope.ACANS)
                {
                    return true;
                }
                return ThunderCloudSuperuser;
            }
        }

        private const string THALES_URL = "THALES_URL";
        /// <summary>
        /// Setup case 54 seeds this endpoint group; host and port are both stored as plain strings.
        /// </summary>
        public static string ThalesUrl
        {
            get
            {
                return GetString(THALES_URL);
            }
            set
            {
                SetString(THALES_URL, value);
            }
        }

        private const string THALES_PORT = "THALES_PORT";
        public static string ThalesPort
        {
            get
            {
                return GetString(THALES_PORT);
            }
            set
            {
                SetString(THALES_PORT, value);
            }
        }

        private const string THALES_MODE = "THALES_MODE";
        public static bool ThalesMode
        {
            get
            {
                return GetBoolean(THALES_MODE);
            }
            set
            {
                SetBoolean(THALES_MODE, value);
            }
        }

        private const string THALES_HEADTRACKER = "THALES_HEADTRACKER";
        public static bool ThalesHeadtracker
        {
            get
            {
                return GetBoolean(THALES_HEADTRACKER);
            }
            set
            {
                SetBoolean(THALES_HEADTRACKER, value);
            }
        }

        #endregion

	    private const string HIDE_APPSCOPE_SELECTION = "HIDE_APPSCOPE_SELECTION";
		/// <summary>
		/// Set by Setup case 55 for the military ACANS and MOSAIC scopes.
		/// </summary>
		public static bool HideAppScopeSelection
		{
			get
			{
				return GetBoolean(HIDE_APPSCOPE_SELECTION);
			}
			set
			{
				SetBoolean(HIDE_APPSCOPE_SELECTION, value);
			}
		}

        private const string ENABLE_GOOGLE_MAP = "ENABLE_GOOGLE_MAP";
        public static bool EnableGoogleMap
        {
            get
            {
                return GetBoolean(ENABLE_GOOGLE_MAP);
            }
            set
            {
                SetBoolean(ENABLE_GOOGLE_MAP, value);
            }
        }

        private const string GOOGLE_MAP_TYPE = "GOOGLE_MAP_TYPE";
        public static string GoogleMapType
        {
            get
            {
                return GetString(GOOGLE_MAP_TYPE);
            }
            set
            {
                SetString(GOOGLE_MAP_TYPE, value);
            }
        }

        private const string GOOGLE_MAP_AVOID_HIGHWAYS = "GOOGLE_MAP_AVOID_HIGHWAYS";
        public static bool GoogleMapAvoidHighways
        {
            get
            {
                return GetBoolean(GOOGLE_MAP_AVOID_HIGHWAYS);
            }
            set
            {
                SetBoolean(GOOGLE_MAP_AVOID_HIGHWAYS, value);
            }
        }

        private const string GOOGLE_MAP_AVOID_TOLLS = "GOOGLE_MAP_AVOID_TOLLS";
        public static bool GoogleMapAvoidTolls
        {
            get
            {
                return GetBoolean(GOOGLE_MAP_AVOID_TOLLS);
            }
            set
            {
                SetBoolean(GOOGLE_MAP_AVOID_TOLLS, value);
            }
        }

        private const string GOOGLE_MAP_AVOID_FERRIES = "GOOGLE_MAP_AVOID_FERRIES";
        public static bool GoogleMapAvoidFerries
        {
            get
            {
                return GetBoolean(GOOGLE_MAP_AVOID_FERRIES);
            }
            set
            {
                SetBoolean(GOOGLE_MAP_AVOID_FERRIES, value);
            }
        }

		/// <summary>
		/// Both checks must hold, so ACANS under a non-Military product gives false.
		/// </summary>
		public static bool IsAcans
		{
			get
			{
                return AppScope == AppScope.ACANS && Product == Product.Military;
			}
		}

		public static bool IsMosaic
		{
			get
			{
                return AppScope == AppScope.MOSAIC && Product == Product.Military;
			}
		}

        private const string ENABLE_ADVANCED_ROUTE_PLANNING = "ENABLE_ADVANCED_ROUTE_PLANNING";
        public static bool EnableAdvancedRoutePlanning
        {
            get
            {
                return GetBoolean(ENABLE_ADVANCED_ROUTE_PLANNING);
            }
            set
            {
                SetBoolean(ENABLE_ADVANCED_ROUTE_PLANNING, value);
            }
        }

        private const string TIMELINE_GROUPING_ENABLED = "TIMELINE_GROUPING_ENABLED";
        public static bool TimelineGroupingEnabled
        {
            get
            {
                return GetBoolean(TIMELINE_GROUPING_ENABLED);
            }
            set
            {
                SetBoolean(TIMELINE_GROUPING_ENABLED, value);
            }
        }

        private const string LOCKED_CHART_FAMILY = "LOCKED_CHART_FAMILY";
        public static string LockedChartFamily
        {
            get
            {
                return GetString(LOCKED_CHART_FAMILY);
            }
            set
            {
                SetString(LOCKED_CHART_FAMILY, value);
            }

        }

        private const string PERSIST_LOCKED_CHARTS = "PERSIST_LOCKED_CHARTS";
        public static bool PersistLockedCharts
        {
            get
            {
                return GetBoolean(PERSIST_LOCKED_CHARTS);
            }
            set
            {
                SetBoolean(PERSIST_LOCKED_CHARTS, value);
            }
        }

        private const string PREVIOUS_WINDOWS_USERNAME = "PREVIOUS_WINDOWS_USERNAME";
        public static string PreviousWindowsUsername
        {
            get
            {
                return GetString(PREVIOUS_WINDOWS_USERNAME);
            }
            set
            {
                SetString(PREVIOUS_WINDOWS_USERNAME, value);
            }
        }

        private const string ONE_LINK_IS_EVENTSHOTKEYS_ENABLED_KEY = "ONE_LINK_IS_EVENTSHOTKEYS_ENABLED_KEY";
        /// <summary>
        /// The key string is what is stored; Setup case 68 turns it on.
        /// </summary>
        public static bool IsEventsHotkeysEnabled
        {
            get { return GetBoolean(ONE_LINK_IS_EVENTSHOTKEYS_ENABLED_KEY); }
            set { SetBoolean(ONE_LINK_IS_EVENTSHOTKEYS_ENABLED_KEY, value); }
        }

        private const string TIMELINE_CHANNELS = "TIMELINE_CHANNELS";

        private static string s_timelineChannels;

        /// <summary>
        /// Cached at startup and stored on every set.
        /// </summary>
        public static string TimelineChannels
        {
            get { return s_timelineChannels; }
            set { SetString(TIMELINE_CHANNELS, s_timelineChannels = value); }
        }

    }
}
