/*
 * Holds the user-facing application settings that the device settings build on. Each property
 * carries attributes for device exclusion and display order, and the constructor sets the
 * defaults. PlaySounds and SendWaypointsToIridium keep no value of their own and read and write
 * SettingsManager flags instead. SetUserInformation fills blank contact fields from a User and
 * then saves.
 */
using System.Configuration;
using Garvelin.Core;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Settings
{
	public abstract class ApplicationSettings : SettingsBase
	{
		/// <summary>
		/// The ~ operator complements the flags, so this attribute gets the DeviceType value with
		/// the Web and Desktop bits cleared; the later ~DeviceType.Web and ~DeviceType.Desktop
		/// cases work the same way.
		/// </summary>
		[ExcludeOption(~(DeviceType.Web | DeviceType.Desktop))]
		[DistanceUnitsAllowed(DistanceUnit.Feet)]
		[Order(600)]
		public Distance DefaultRouteWaypointAltitude { get; set; }

		[ExcludeOption(DeviceType.Desktop)]
		[Order(500)]
		public LanguageCode Language { get; set; }

		[ExcludeOption(~DeviceType.Web)]
		[Order(200)]
		public string FirstName { get; set; }

		[ExcludeOption(~DeviceType.Web)]
		[Order(300)]
		public string LastName { get; set; }

		[ExcludeOption(~DeviceType.Web)]
		[Order(400)]
		public string Telephone { get; set; }

		[ExcludeOption(~DeviceType.Web)]
		[Order(100)]
		public string EmailAddress { get; set; }

		// Notam Setting (Syncing setting)

		[ExcludeOption(DeviceType.Any)]
		public int LastNotamId { get; set; }

		[ExcludeOption(DeviceType.Any)]
		public int NotamUpperLimit { get; set; }

		// Ground Mode setting
		[ExcludeOption(~DeviceType.Desktop)]
		public OnOff GroundMode { get; set; }

		// Touch Mode Setting
		[ExcludeOption(~DeviceType.Desktop)]
		public OnOff TouchMode { get; set; }

		// OnlineMap setting
		[ExcludeOption(~DeviceType.Desktop)]
		public OnOff UseOnlineMaps { get; set; }

		[ExcludeOption(DeviceType.Any)]
		public string OnlineMapSourceName { get; set; }

		[ExcludeOption(DeviceType.Any)]
		public string OnlineMapSourceUrl { get; set; }

		[ExcludeOption(~DeviceType.Desktop)]
		[Order(2000)]
		public OnOff MapDataBar { get; set; }

		[ExcludeOption(~DeviceType.Desktop)]
		[Order(2000)]
		public OnOff ReportLocation { get; set; }


		[ExcludeOption(~DeviceType.Desktop)]
		[Order(2000)]
		public OnOff LogLocationWhileStationary { get; set; }

		[ExcludeOption(~DeviceType.Desktop)]
		[Order(2010)]
		public OnOff PlaySounds
		{
			get
			{
				// The mapping is inverted: DisableSounds true reads as Off, and false reads as On.
				return SettingsManager.DisableSounds ? OnOff.Off : OnOff.On;
			}
			set
			{
				// Off sets DisableSounds to true, and any other value clears it.
				SettingsManager.DisableSounds = (value == OnOff.Off);
			}
		}

		[ExcludeOption(~DeviceType.Desktop)]
		[Order(2020)]
		public OnOff SendWaypointsToIridium
		{
			// Unlike PlaySounds, this flag maps directly, so true reads as On.
			get { return SettingsManager.SendWaypointsToIridium ? OnOff.On : OnOff.Off; }
			set { SettingsManager.SendWaypointsToIridium = value == OnOff.On; }
		}

		public static ApplicationSettings Current
		{
			// Delegates to DesktopSettings.Current rather than storing an instance here.
			get { return DesktopSettings.Current; }
		}

		internal ApplicationSettings()
			: base(false)
		{
			// The default altitude is 2000 feet, the unit named by the DistanceUnitsAllowed
			// attribute on this property.
			DefaultRouteWaypointAltitude = new Distance(2000, DistanceUnit.Feet);
			Language = SystemSettings.Current.DefaultLanguage;
			// Online map tiles: a tile server on this machine (the web service stand-in's port) unless
			// the settings file names another
			OnlineMapSourceName = "Here Map Aerial Hybrid";
			OnlineMapSourceUrl = "http://127.0.0.1:60080/Tiles/{1}/{2}/{3}.png";
		}

		/// <summary>
		/// Fills only fields that are null or empty, so values the user already entered are kept;
		/// user is dereferenced only for a blank field, so with all four set a null user is never
		/// touched.
		/// </summary>
		public void SetUserInformation(User user)
		{
			if (string.IsNullOrEmpty(EmailAddress))
			{
				EmailAddress = user.Email;
			}

			if (string.IsNullOrEmpty(FirstName))
			{
				FirstName = user.FirstName;
			}

			if (string.IsNullOrEmpty(LastName))
			{
				LastName = user.LastName;
			}

			if (string.IsNullOrEmpty(Telephone))
			{
				Telephone = user.Telephone;
			}

			// Save runs even when no field changed.
			Save();
		}

	}
}
