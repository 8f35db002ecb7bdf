/*
 * Holds the map display preferences in one shared instance, DisplaySettings.Current. The static
 * constructor builds it from whatever SettingsBase.Load returns, or from the constructor's
 * defaults when Load returns null or throws. Most members are plain auto-properties tagged with
 * ExcludeOption device masks. The two route-leg label properties also push a bool into
 * SettingsManager and raise a change event. SuppressConfirmationBoxes is a bool view over an OnOff
 * property. Building the defaults reads SystemSettings.Current, so that class is initialized
 * before this one can finish.
 */
using System.Linq;
using System;
using System.Xml.Serialization;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Core;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Domain.Enums.Settings;

namespace PRITEDEX.Freedom.Settings
{
	public class DisplaySettings : SettingsBase
	{
		/// <summary>
		/// Backing fields for the two route-leg label properties. The setters compare against them,
		/// so SettingsManager and the events are touched only when the value really changes.
		/// </summary>
		private LegOverlayType1 _useHeadingForRouteLegDataLabels;
		private LegOverlayType2 _useTimeForRouteLegDataLabels;
		
		[NotNull]
		public static readonly DisplaySettings Current;

		/// <summary>
		/// Unlike the other settings classes, a load failure here is logged and then replaced by
		/// defaults. Current is therefore always assigned, and later use of the type does not fail
		/// with a TypeInitializationException.
		/// </summary>
		static DisplaySettings()
		{
			try
			{
				// A null result from Load means nothing was stored, so the defaults are used.
				Current = Load<DisplaySettings>() ?? new DisplaySettings();
			}
			catch(Exception ex)
			{
				Logging.Instance.LogError("Error loading settings", ex);
				Current = new DisplaySettings();
			}
		}

		/// <summary>
		/// Private, so code outside the class cannot create a second instance with new.
		/// </summary>
		private DisplaySettings() : base()
		{
			Brightness = Percentage.Percent100;
			DragPanningEnabled = true;
			ShowRubberBand1 = Rubberband.Off;
			MapOrientation = MapOrientation.NorthUp;
			ShowUserWayPoints = OnOff.On;
			ShowApproachCharts = OnOff.On;
			ShowCentreLines = OnOff.On;
			ShowStatusBar = OnOff.On;
			ShowAltitude = OnOff.On;
			ShowDestination = OnOff.On;
			ShowGroundSpeed = OnOff.On;
			ShowAirfields = OnOff.Off;
			ShowRouteDisplay = OnOff.On;
			ShowBearing = OnOff.On;
			ShowTracking = OnOff.On;
			ColourRAirspaceInTenMile = OnOff.On;
			AircraftSymbolType = AircraftSymbolType.BlueArrow;
			DistanceRingRadius = DistanceRing.No;
			PredictionLineMode = PredictionModeType.Minutes;
			PredictionLineLength = 3;
			AirspaceWarningMode = PredictionModeType.Minutes;
			AirspaceWarningLength = 3;
			LastAirfield = -1;
			TerrainAhead = OnOffAuto.Off;
			HeightAboveTerrain = OnOffAuto.Auto;
			CurrentRelativePosition = RelativePosition.Airfields;
			RememberChartOnReboot = OnOff.On;
			ShowScale = OnOff.On;
			ShowNavaids = OnOff.Off;
			ShowWeather = OnOff.Off;
			ShowRunways = OnOff.Off;
			ShowTooltips = OnOff.Off;
			// These go through the change-checking setters. No event can fire yet, because nothing
			// has subscribed. If the value equals the field's default enum value, the guard also
			// skips the SettingsManager update.
			UseHeadingForRouteLegDataLabels = LegOverlayType1.Heading;
			UseTimeForRouteLegDataLabels = LegOverlayType2.Duration;
			// Setting the bool view stores On in SuppressConfirmationBoxesSetting. That property
			// is never assigned directly here.
			SuppressConfirmationBoxes = true;
			ShowPeerVehicleIcons = OnOff.On;
			ActiveAirspace = 0;
			// The default skin depends on the device version: the Aware range gets Aware0 and
			// every other device gets Garvelin0.
			CurrentSkin = SystemSettings.Current.DeviceVersion.IsAwareRange ? DeviceSkin.Aware0 : DeviceSkin.Garvelin0;
			// A comma-separated list kept as a plain string; this class neither parses nor checks
			// it.
			ChartProjectionDisplayOrder = "4,19,18,2,3";
			TapToPan = OnOff.Off;
			
			// CanvasSizeMultiplier is XmlIgnore, so XML serialization never writes this default.
			CanvasSizeMultiplier = 1.25f;
			MouseZoomMultiplier = 0.25m;
		}

		/// <summary>
		/// The ~ operator complements the flag value, so this mask covers every DeviceType bit
		/// except XF's.
		/// </summary>
		[ExcludeOption(~DeviceType.XF)]
		public OnOff ShowWeather
		{
			get;
			set;
		}

		/// <summary>
		/// This is the complement of XB and XBA combined, meaning every device bit other than those
		/// two.
		/// </summary>
		[ExcludeOption(~(DeviceType.XB | DeviceType.XBA))]
		public OnOff ShowTooltips
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public RelativePosition CurrentRelativePosition
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public OnOffAuto HeightAboveTerrain
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XBA)]
		public OnOffAuto TerrainAhead
		{
			get;
			set;
		}

		public OnOff ShowRunways
		{
			get;
			set;
		}
		
		public event EventHandler UseHeadingForRouteLegDataLabelsChanged;

		/// <summary>
		/// The setter stores the new value and mirrors it into SettingsManager as a bool that is
		/// true only for Heading. It then notifies subscribers. Assigning the value already held
		/// does nothing at all.
		/// </summary>
		public LegOverlayType1 UseHeadingForRouteLegDataLabels
		{
			get
			{
				return _useHeadingForRouteLegDataLabels;
			}
			set
			{
				if (_useHeadingForRouteLegDataLabels != value)
				{
					_useHeadingForRouteLegDataLabels = value;
					SettingsManager.UseHeadingForRouteLegDataLabels = value == LegOverlayType1.Heading;
					if (UseHeadingForRouteLegDataLabelsChanged != null)
					{
						UseHeadingForRouteLegDataLabelsChanged(this, EventArgs.Empty);
					}
				}
			}
		}
		
		public event EventHandler UseTimeForRouteLegDataLabelsChanged;

		/// <summary>
		/// Same pattern as the heading property. Here SettingsManager's flag is true only for Time,
		/// so Duration or any other value gives false.
		/// </summary>
		public LegOverlayType2 UseTimeForRouteLegDataLabels
		{
			get
			{
				return _useTimeForRouteLegDataLabels;
			}
			set
			{
				if (_useTimeForRouteLegDataLabels != value)
				{
					_useTimeForRouteLegDataLabels = value;
					SettingsManager.UseTimeForRouteLegDataLabels = value == LegOverlayType2.Time;
					if (UseTimeForRouteLegDataLabelsChanged != null)
					{
						UseTimeForRouteLegDataLabelsChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		[ExcludeOption]
		public int LastAirfield
		{
			get;
			set;
		}

		/// <summary>
		/// Marked Obsolete and given no default in the constructor, so it keeps its enum's default
		/// value.
		/// </summary>
		[Obsolete]
		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public MinuteLine MinutesPerLine
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public int PredictionLineLength
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public PredictionModeType PredictionLineMode
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public int AirspaceWarningLength
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public PredictionModeType AirspaceWarningMode
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public DistanceRing DistanceRingRadius
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public AircraftSymbolType AircraftSymbolType
		{
			get;
			set;
		}
		
		[ExcludeOption]
		public OnOff ColourRAirspaceInTenMile
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public OnOff ShowTracking
		{
			get;
			set;
		}
		
		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public OnOff ShowBearing
		{
			get;
			set;
		}

		[ExcludeOption(~(DeviceType.XB | DeviceType.XBA))]
		public OnOff ShowRouteDisplay
		{
			get;
			set;
		}
		
		public OnOff ShowAirfields
		{
			get;
			set;
		}
		
		[ExcludeOption(DeviceType.Any)]
		public OnOff ShowObstructions
		{
			get;
			set;
		}
		
		[ExcludeOption(DeviceType.Any)]
		public OnOff ShowTurnpoints
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public OnOff ShowGroundSpeed
		{
			get;
			set;
		}
		
		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public OnOff ShowDestination
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public OnOff ShowAltitude
		{
			get;
			set;
		}
		
		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public OnOff ShowStatusBar
		{
			get;
			set;
		}
		
		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public OnOff ShowCentreLines
		{
			get;
			set;
		}
		
		[ExcludeOption]
		public OnOff ShowApproachCharts
		{
			get;
			set;
		}
		
		[ExcludeOption(DeviceType.XF)]
		public OnOff ShowUserWayPoints
		{
			get;
			set;
		}
		
		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public MapOrientation MapOrientation
		{
			get;
			set;
		}
		
		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public DeviceSkin CurrentSkin
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public OnOff SuppressConfirmationBoxesSetting
		{
			get;
			set;
		}

		/// <summary>
		/// Holds no state of its own. Reads and writes go through SuppressConfirmationBoxesSetting,
		/// so the two always agree: true maps to On and false maps to Off.
		/// </summary>
		[ExcludeOption]
		public bool SuppressConfirmationBoxes
		{
			get
			{
				return (this.SuppressConfirmationBoxesSetting == OnOff.On);
			}
			set
			{
				this.SuppressConfirmationBoxesSetting = value ? OnOff.On : OnOff.Off;
			}
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public Rubberband ShowRubberBand1
		{
			get;
			set;
		}

		/// <summary>
		/// Superseded by ShowRubberBand1, which the constructor sets. XmlIgnore keeps this one out
		/// of XML serialization, so only ShowRubberBand1 carries the value.
		/// </summary>
		[ExcludeOption(DeviceType.Any)]
		[Obsolete("Replaced by ShowRubberBand1")]
		[XmlIgnore]
		public Rubberband ShowRubberBand
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public bool DragPanningEnabled
		{
			get;
			set;
		}
		
		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public OnOff TapToPan
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public OnOff RememberChartOnReboot
		{
			get;
			set;
		}

		/// <summary>
		/// The complement of Odyssey, meaning every device bit except Odyssey's.
		/// </summary>
		[ExcludeOption(~DeviceType.Odyssey)]
		public Percentage Brightness
		{
			get;
			set;
		}
		
		[ExcludeOption]
		public string ChartProjectionDisplayOrder
		{
			get;
			set;
		}
		
		[ExcludeOption]
		public uint ActiveAirspace
		{
			get;
			set;
		}

		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public OnOff ShowScale
		{
			get;
			set;
		}
		
		/// <summary>
		/// Given no default in the constructor, so it starts at OnOff's default value.
		/// </summary>
		[ExcludeOption(DeviceType.XB | DeviceType.XBA)]
		public OnOff ShowEfisArc
		{
			get;
			set;
		}
		
		public OnOff ShowNavaids
		{
			get;
			set;
		}
		
		[ExcludeOption(DeviceType.Any)]
		[XmlIgnore]
		public float CanvasSizeMultiplier
		{
			get;
			set;
		}
		
		/// <summary>
		/// The same complement mask as ShowTooltips and ShowRouteDisplay. The constructor sets the
		/// decimal default of 0.25.
		/// </summary>
		[ExcludeOption(~(DeviceType.XB | DeviceType.XBA))]
		public decimal MouseZoomMultiplier
		{
			get;
			set;
		}
		
		/// <summary>
		/// The complement of XBA alone, which still includes XB.
		/// </summary>
		[ExcludeOption(~DeviceType.XBA)]
		public OnOff ShowPeerVehicleIcons
		{
			get;
			set;
		}
	}
}
