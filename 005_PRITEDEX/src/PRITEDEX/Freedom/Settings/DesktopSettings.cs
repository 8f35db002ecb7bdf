/*
 * Holds the per-user desktop settings as one shared instance. The instance is loaded from its
 * settings file the first time the type is used, or built from the constructor's defaults when no
 * file is read. Both the load and every save copy the email address into the error reports' user
 * name. SetupDeviceSettings copies the language and identity fields onto a DeviceSettings object.
 * Properties marked ExcludeOption are left out of the settings list on the device types they name.
 */
using System;
using System.Globalization;
using Garvelin.Common.ErrorReporting;
using Garvelin.Components.Common;
using Garvelin.Components.ThunderCloud.Client;
using PRITEDEX.Freedom.Domain;
using ErrorReport = Garvelin.Common.ErrorReporting.ErrorReport;

namespace PRITEDEX.Freedom.Settings
{
	public class DesktopSettings : ApplicationSettings
	{
		[NotNull]
		public static readonly DesktopSettings Current;

		/// <summary>
		/// Runs once, before first use. An exception is logged and rethrown, and the type then
		/// stays unusable for the rest of the process.
		/// </summary>
		static DesktopSettings()
		{
			try
			{
				Current = Load<DesktopSettings>(false);

				if(Current == null)
					Current = new DesktopSettings();

				// The handler is attached only to Current, so saving any other DesktopSettings
				// instance leaves the error report name alone.
				Current.PreSave += Current_PreSave;
			}
			catch(Exception ex)
			{
				Garvelin.Common.Logging.Instance.LogError("Error loading settings", ex);
				throw;
			}
		}

		/// <summary />
		private static void Current_PreSave(object sender, EventArgs e)
		{
			// apply the email address to the error reports
			ErrorReport.ErrorUserName = Current.EmailAddress;
		}

		/// <summary />
		protected internal override void OnLoad()
		{
			base.OnLoad();

			// apply the email address to the error reports
			ErrorReport.ErrorUserName = EmailAddress;
		}

		/// <summary />
		public void SetupDeviceSettings([NotNull]DeviceSettings deviceSettings)
		{
			deviceSettings.Language = Language;
			deviceSettings.FirstName = FirstName;
			deviceSettings.LastName = LastName;
			deviceSettings.EmailAddress = EmailAddress;
		}

		[ExcludeOption]
		public bool ShowDisclaimerAtStartup { get; set; }

		public bool ShowNewsAtStartup { get; set; }

		[NotNull]
		[ExcludeOption]
		public string DisclaimerAccepted
		{
			get
			{
				return _disclaimerAccepted;
			}

			set
			{
				_disclaimerAccepted = value;
			}
		}

		/// <summary>
		/// Starts as an empty string so the NotNull property has a value before anything is loaded
		/// or set.
		/// </summary>
		[NotNull]
		private string _disclaimerAccepted = string.Empty;

		[ExcludeOption(DeviceType.Flightdeck)]
		public string FavouriteAircraftRegistration { get; set; }

		[ExcludeOption(DeviceType.Flightdeck)]
		public string LastSelectedAircraftRegistration { get; set; }

		[DistanceUnitsAllowed(DistanceUnit.Feet)]
		public Distance RouteProfileHeight { get; set; }

		/// <summary>
		/// The mask ~Flightdeck matches every device type bit except Flightdeck's, so
		/// GetUserSettings skips this option on other devices. Order 2020 places it after lower
		/// Order values.
		/// </summary>
		[ExcludeOption(~DeviceType.Flightdeck)]
		[Order(2020)]
		public OnOff InstallUpdatesAutomatically { get; set; }

		public DesktopSettings()
		{
			RouteProfileHeight = new Distance(4000, DistanceUnit.Feet);

			ShowNewsAtStartup = true;

			// The culture's LCID is cast directly to LanguageCode. When no enum member has that
			// number, EnGb is used.
			Language = (LanguageCode) CultureInfo.CurrentCulture.CompareInfo.LCID;
			if(!Enum.IsDefined(typeof(LanguageCode),Language))
				Language = LanguageCode.EnGb;
		}
	}
}
