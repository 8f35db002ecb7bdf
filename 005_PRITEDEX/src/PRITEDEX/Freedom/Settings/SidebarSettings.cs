/*
 * Stores on/off switches for the sidebar tabs as one shared instance, loaded from the user
 * settings file or created with every tab on. The Order attributes set the tabs' positions in the
 * settings list. The flight log tab's display key depends on the application scope.
 */
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Core;

namespace PRITEDEX.Freedom.Settings
{
	public class SidebarSettings : SettingsBase
	{
		[NotNull]
		public static readonly SidebarSettings Current;

		static SidebarSettings()
		{
			try
			{
				// A missing or unreadable file gives the constructor's defaults, because Load
				// returns null in both cases and logs read errors itself.
				Current = Load<SidebarSettings>() ?? new SidebarSettings();
			}
			catch (System.Exception ex)
			{
				Garvelin.Common.Logging.Instance.LogError("Error loading settings", ex);
				throw;
			}
		}

		/// <summary>
		/// Lower Order values sort first, so the tabs are listed in declaration order, from 10 up
		/// to 120.
		/// </summary>
		[Order(10)]
		public OnOff SearchTab { get; set; }

		[Order(20)]
		public OnOff FiltersTab { get; set; }

		[Order(30)]
		public OnOff NotamsTab { get; set; }

		[Order(40)]
		public OnOff UsersTab { get; set; }

		[Order(50)]
		public OnOff AssetsTab { get; set; }

		[Order(60)]
		public OnOff TimelineTab { get; set; }

		[Order(70)]
		public OnOff OverlaysTab { get; set; }

		[Order(80)]
		public OnOff OrbatTab { get; set; }

		[Order(90)]
		public OnOff GeofencesTab { get; set; }

		[Order(100)]
		public OnOff RadiusOfActionTab { get; set; }

		[Order(110)]
		public OnOff RoutesTab { get; set; }

		[Order(120)]
		public OnOff FlightlogTab { get; set; }

		/// <summary>
		/// false binds to the perMachine parameter, so loads and saves use the user-level settings
		/// directory.
		/// </summary>
		public SidebarSettings() : base(false)
		{
			SearchTab = OnOff.On;
			FiltersTab = OnOff.On;
			NotamsTab = OnOff.On;
			UsersTab = OnOff.On;
			TimelineTab = OnOff.On;
			OverlaysTab = OnOff.On;
			OrbatTab = OnOff.On;
			GeofencesTab = OnOff.On;
			RoutesTab = OnOff.On;
			FlightlogTab = OnOff.On;
			RadiusOfActionTab = OnOff.On;
			AssetsTab = OnOff.On;
		}

		public override string OverideSettingNameKey(string key)
		{
			// The key has the TypeName.PropertyName form built by UserSetting.Name. Only the
			// flight log key is remapped: outside the Air scope it becomes the tracklog key. Every
			// other key goes to the base, which returns it unchanged.
			if(key == "SidebarSettings.FlightlogTab")
			{
				if (SettingsManager.AppScope != AppScope.Air)
					return "SidebarSettings.TracklogTab";

				return "SidebarSettings.FlightlogTab";
			}

			return base.OverideSettingNameKey(key);
		}
	}
}
