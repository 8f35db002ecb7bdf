/*
 * Holds the user's NOTAM display criteria and decides per NOTAM whether it is drawn. DoDisplay
 * needs ShowOnMap, an overlapping date window, a NOTAM that is not disabled (unless
 * ShowDisabledNotams), an overlapping altitude band, a radius within Radius, a shared bit in each
 * of the Type, Traffic, Scope, Purpose and Q-code masks, a matching four-character Location and,
 * with DisplayOnlyGivenNotams on, a listed ID. Setters ignore unchanged values and otherwise call
 * InvokeFilterChanged. Load reads saved filters or Create's defaults with notification off, and
 * NormaliseToDate moves the end date forward and saves when it changes it.
 */
using System;
using System.Collections.Generic;
using PRITEDEX.Freedom.DataAccess.Airspace;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Notams;
using System.Xml.Serialization;
using PRITEDEX.Freedom.Domain;
using Garvelin.Core;
using Garvelin.Vector;
using SettingsBase = PRITEDEX.Freedom.Settings.SettingsBase;

namespace PRITEDEX.Freedom.DataAccess.Notams
{
	[OverrideExcludeOption("ShowOnMap", DeviceType.Text | DeviceType.Touch)]
	public class NotamFilters : VectorFilters<NotamDefinition>
	{
		#region Fields

		private bool _read;
		private Distance _bottom;
		private Distance _top;
		private NOTAMType _type;
		private NOTAMTraffic _traffic;
		private NOTAMScope _scope;
		private NOTAMPurpose _purpose;
		private DateTime _startDate;
		private DateTime _endDate;
		private NOTAMQCode _code;
		private string _location;
		/// <summary>
		/// Filled once in the constructor from NotamDecodes and only exposed read-only through
		/// QCodeDecodes.
		/// </summary>
		private readonly IDictionary<string, QCodeDecode> _qCodeDecodes;
		// The plain-language activities these masks named are NOTAMs of the W (warnings) and R
		// (restrictions) groups, and DoDisplay matches a NOTAM by the first letter of its Q code.
		public const NOTAMQCode StandardVfrQCodes = NOTAMQCode.W;
		/// <summary>
		/// Create uses AllQCodes as the default Code mask, so both W and R groups pass by default.
		/// </summary>
		public const NOTAMQCode AllQCodes = NOTAMQCode.W | NOTAMQCode.R;
		public const NOTAMTraffic StandardVfrTraffic = NOTAMTraffic.Nav | NOTAMTraffic.Hui | NOTAMTraffic.V;
		public const NOTAMTraffic AllVfrTraffic = NOTAMTraffic.I | NOTAMTraffic.Nav | NOTAMTraffic.Hui | NOTAMTraffic.V;
		private int _radius;
		private bool _shapedNotams;
		private bool _decode;
		private bool _overrideNotams;
		private bool _showDisabledNotams;
		/// <summary>
		/// Owned by this instance and consulted by DoDisplay, which hides any NOTAM it reports as
		/// disabled unless ShowDisabledNotams is true.
		/// </summary>
		private readonly DisabledNotamManager _disabledNotamManager = new DisabledNotamManager();
		#endregion

		/// <summary>
		/// The backing fields start true so that assigning false through the properties counts as a
		/// change and each setter raises InvokeFilterChanged.
		/// </summary>
		public NotamFilters()
		{
			_shapedNotams = true;
			_decode = true;
			// force values to be notified
			ShapedNotams = Decode = false;
			_qCodeDecodes = NotamDecodes.GetQCodeDecodes();
		}

		#region Properties
		[ExcludeOption]
		[XmlIgnore]
		public DisabledNotamManager DisabledNotamManager
		{
			get { return _disabledNotamManager; }
		}

		[ExcludeOption]
		[XmlIgnore]
		public IDictionary<string, QCodeDecode> QCodeDecodes
		{
			get { return _qCodeDecodes; }
		}

		[ExcludeOption(DeviceType.Any)]
		public Distance Bottom
		{
			get { return _bottom; }
			set
			{
				// Every setter in this class returns early on an equal value, so only a real
				// change raises InvokeFilterChanged.
				if (_bottom == value) return;
				_bottom = value;
				InvokeFilterChanged();
			}
		}

		[ExcludeOption(DeviceType.Any)]
		public Distance Top
		{
			get { return _top; }
			set
			{
				if (_top == value) return;
				_top = value;
				InvokeFilterChanged();
			}
		}

		[Order(1600)]
		public NOTAMQCode Code
		{
			get { return _code; }
			set
			{
				if (_code == value) return;
				_code = value;
				InvokeFilterChanged();
			}
		}

		[Order(1100)]
		[ExcludeOption(DeviceType.Text | DeviceType.Touch)]
		public bool Read
		{
			get { return _read; }
			set
			{
				if (_read == value) return;
				_read = value;
				InvokeFilterChanged();
			}
		}

		[Order(2000)]
		public NOTAMType Type
		{
			get { return _type; }
			set
			{
				if (_type == value) return;
				_type = value;
				InvokeFilterChanged();
			}
		}

		[Order(1900)]
		public NOTAMTraffic Traffic
		{
			get { return _traffic; }
			set
			{
				if (_traffic == value) return;
				_traffic = value;
				InvokeFilterChanged();
			}
		}

		[Order(1800)]
		public NOTAMScope Scope
		{
			get { return _scope; }
			set
			{
				if (_scope == value) return;
				_scope = value;
				InvokeFilterChanged();
			}
		}

		[Order(1700)]
		public NOTAMPurpose Purpose
		{
			get { return _purpose; }
			set
			{
				if (_purpose == value) return;
				_purpose = value;
				InvokeFilterChanged();
			}
		}

		[Order(1500)]
		public int Radius
		{
			get { return _radius; }
			set
			{
				// A zero becomes 50 and returns without raising InvokeFilterChanged; any other
				// value, negative included, is stored as given.
				if (value == 0)
				{
					_radius = 50; //DEFAULT RADIUS WHEN SELECTED TO POSITION IS 50
					return;
				}

				if (_radius == value) return;
				_radius = value;
				InvokeFilterChanged();
			}
		}

		[Order(1400)]
		public DateTime StartDate
		{
			get { return _startDate; }
			set
			{
				if (_startDate == value) return;
				_startDate = value;
				InvokeFilterChanged();
			}
		}

		[Order(1300)]
		public DateTime EndDate
		{
			get { return _endDate; }
			set
			{
				if (_endDate == value) return;
				_endDate = value;
				InvokeFilterChanged();
			}
		}

		[Order(1200)]
		public string Location
		{
			get { return _location; }
			set
			{
				if (_location == value) return;
				_location = value;
				InvokeFilterChanged();
			}
		}

		public bool ShapedNotams
		{
			get { return _shapedNotams; }
			set
			{
				if (_shapedNotams == value) return;
				_shapedNotams = value;
				InvokeFilterChanged();
			}
		}

		public bool Decode
		{
			get { return _decode; }
			set
			{
				if (_decode == value) return;
				_decode = value;
				InvokeFilterChanged();
			}
		}

		/// <summary>
		/// XmlSerializer skips this list, so it has to be set at run time; null lets every NOTAM
		/// through IsInOverrideList.
		/// </summary>
		[XmlIgnore]
		public IList<string> NotamDisplayOverrides { get; set; }

		public bool DisplayOnlyGivenNotams
		{
			get { return _overrideNotams; }
			set
			{
				if (value == _overrideNotams) return;
				_overrideNotams = value;
				InvokeFilterChanged();
			}
		}
		#endregion

		/// <summary>
		/// Passes when the override mode is off or no list is set; otherwise only listed IDs pass,
		/// e.g. with the mode on and a list of one ID, every other NOTAM is hidden.
		/// </summary>
		private bool IsInOverrideList(NotamDefinition notam)
		{
			return !_overrideNotams || NotamDisplayOverrides == null || NotamDisplayOverrides.Contains(notam.NotamId);
		}

		public override string ToString()
		{
			return
				string.Format(
					"[NotamFilters: ShowOnMap={0}, Bottom={1}, Top={2}, Code={3}, Read={4}, Type={5}, Traffic={6}, Scope={7}, Purpose={8}, Radius={9}, StartDate={10}, EndDate={11}, Location={12}]",
					ShowOnMap, Bottom, Top, Code, Read, Type, Traffic, Scope, Purpose, Radius, StartDate, EndDate,
					Location);
		}

		public override bool DoDisplay(NotamDefinition entity)
		{

			// A NOTAM without a Q code is logged and hidden before any other test.
			if (entity.Code is null)
			{
				Logging.Instance.LogError("NotamFilters:DoDisplay - entity Code is null");
				return false;
			}

			string code = entity.Code.Length > 0 ? entity.Code.Substring(0, 1) : string.Empty;
			// Enum.IsDefined compares names case-sensitively while Enum.Parse ignores case, so a
			// lower-case letter, like an empty code, gives 0, which shares no bit with the Code
			// mask and hides the NOTAM.
			NOTAMQCode qCode = Enum.IsDefined(typeof(NOTAMQCode), code) ? (NOTAMQCode)Enum.Parse(typeof(NOTAMQCode), code, true) : 0;

			int maxAltitude = AirspaceReader.Default.Filters.MaxAltitude;

			float filterTop = Top.Metres;
			float filterBottom = Bottom.Metres;
			// A negative bottom would otherwise be compared as is; it is clamped to ground level.
			if (filterBottom < 0)
				filterBottom = 0;

			// A missing ID or location is only logged; the checks below still run with the null
			// value.
			if (entity.NotamId is null)
				Logging.Instance.LogError("NotamFilters:DoDisplay - entity NotamId is null");
			if (entity.Location is null)
				Logging.Instance.LogError("NotamFilters:DoDisplay - entity Location is null");


			// The date test and disabled test gate the rest, so a NOTAM outside the window is
			// rejected before altitude or masks are looked at.
			if (ShowOnMap && DatesIntersect(_startDate, _endDate, entity.From, entity.To)
				&& (!_disabledNotamManager.IsNotamDisabled(entity.NotamId) || ShowDisabledNotams))
			{

				// The two altitude tests accept any overlap of bands, e.g. a filter of 0 to 3048 m
				// (10000 ft) and a NOTAM from 2000 to 5000 m pass since 0 <= 5000 and 3048 >=
				// 2000. Location is compared only when exactly four characters long, so an empty
				// Location matches everything.
				if (filterBottom <= entity.Top.Metres 
					&& filterTop >= entity.Bottom.Metres 
					&& entity.Radius <= _radius
					&& (entity.Type & _type) > 0 
					&& (entity.Traffic & _traffic) > 0 
					&& (entity.Scope & _scope) > 0 
					&& (entity.Purpose & _purpose) > 0 
					&& (qCode & _code) > 0
					&& (_location.Length == 4 ? entity.Location == _location : true) 
					&& IsInOverrideList(entity))
				{
					return true;
				}
			}

			return false;
		}

		public bool ShowDisabledNotams
		{
			get { return _showDisabledNotams; }
			set
			{
				if (_showDisabledNotams == value) return;
				_showDisabledNotams = value;
				InvokeFilterChanged();
			}
		}

		/// <summary>
		/// Assignments in the initializer go through the setters, so each non-default value raises
		/// InvokeFilterChanged; Radius is 500 and Location is empty, so no location test applies.
		/// </summary>
		public static NotamFilters Create()
		{
			return new NotamFilters
			{
				ShowOnMap = false,
				Bottom = new Distance(0, DistanceUnit.Feet),
				Top = new Distance(10000, DistanceUnit.Feet),
				StartDate = DateTime.Now,
				EndDate = DateTime.Now.AddDays(1),
				Read = false,
				Radius = 500,
				Type = NOTAMType.Accumulated | NOTAMType.C | NOTAMType.N | NOTAMType.R,
				Traffic = NOTAMTraffic.Nav | NOTAMTraffic.Hui | NOTAMTraffic.V | NOTAMTraffic.I,
				Scope = NOTAMScope.Airway | NOTAMScope.Airspace | NOTAMScope.Obstacle | NOTAMScope.Navigation | NOTAMScope.W | NOTAMScope.Switch,
				Purpose = NOTAMPurpose.Operational | NOTAMPurpose.N | NOTAMPurpose.CoordinationRequired | NOTAMPurpose.InformationAttachedInBody | NOTAMPurpose.NotationApplicableInPrecedingMetLocation | NOTAMPurpose.NotationApplicableInSucceedingMetLocation | NOTAMPurpose.CrosstrackingReceivedFromAnotherAirport,
				Code = AllQCodes,
				Location = string.Empty,
				ShapedNotams = true,
				Decode = true,
			};
		}

		/// <summary>
		/// Inclusive overlap test: whichever range starts later must start no later than the other
		/// ends, e.g. 10:00–12:00 against 11:00–13:00 checks 11:00 &lt;= 12:00 and passes; ranges
		/// starting together always pass.
		/// </summary>
		private static bool DatesIntersect(DateTime firstStart, DateTime firstEnd, DateTime secondStart, DateTime secondEnd)
		{
			return firstStart == secondStart || (firstStart > secondStart ? firstStart <= secondEnd : secondStart <= firstEnd);
		}

		public static NotamFilters Load()
		{
			NotifyChangesOff();
			NotamFilters filters = SettingsBase.Load<NotamFilters>(false) ?? Create();
			filters.Traffic |= NOTAMTraffic.I; //Add back in the IFR Traffic
			NotifyChangesOn();
			return filters;
		}

		/// <summary>
		/// The minimum end is 23:59 of tomorrow, or of the day after StartDate when StartDate is in
		/// the future; an earlier EndDate is raised to it. An EndDate at exactly midnight is pulled
		/// back to 23:59 the day before, e.g. midnight starting day D+3 becomes 23:59 on D+2.
		/// </summary>
		public void NormaliseToDate()
		{
			bool changed = false;

			DateTime defaultEndTime;
			DateTime today = DateTime.Today;
			today = today.AddDays(1);
			today = today.Date;
			today = today.AddHours(23);
			defaultEndTime = today.AddMinutes(59);

			if (_startDate > DateTime.Now)
			{
				DateTime tomorrow = _startDate.Date;
				tomorrow = tomorrow.AddDays(1);
				tomorrow = tomorrow.Date;
				tomorrow = tomorrow.AddHours(23);
				defaultEndTime = tomorrow.AddMinutes(59);
			}

			if (_endDate < defaultEndTime)
			{
				_endDate = defaultEndTime;
				changed = true;
			}

			if (_endDate.TimeOfDay.Ticks == 0)
			{
				_endDate = _endDate.Date;
				_endDate = _endDate.AddDays(-1);
				_endDate = _endDate.AddHours(23);
				_endDate = _endDate.AddMinutes(59);
				changed = true;
			}

			// Saves and logs only when one of the two adjustments happened.
			if (changed)
			{
				Logging.Instance.LogInformation($"NOTAM 'To Date' has been reset to {_endDate}");
				Save();
			}
		}
	}
}
