/*
 * Keeps a saved list of geofence names, each with a disabled flag, loaded once into Current when
 * the type is first used. Names are lowercased before every lookup or insert, so lookups ignore
 * case, and each change saves at once.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

using Garvelin.IO;
using Garvelin.Common;
using PRITEDEX.Freedom.Settings;


namespace Garvelin.iOS.Settings
{
	public class GeofenceSettings :  SettingsBase
	{
		public readonly static GeofenceSettings Current;

		/// <summary>
		/// Load is told not to create a file; a missing file or any load error leaves an empty
		/// instance, so Current is never null.
		/// </summary>
		static GeofenceSettings()
		{
			try
			{
				Current = SettingsBase.Load<GeofenceSettings>(createIfNotExists: false);

				if (Current == null)
					Current = new GeofenceSettings();

			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("Error loading Geofence Settings", ex.Message);
				Current = new GeofenceSettings();
			}
		}


		public List<GeofenceConfig> Configs = new List<GeofenceConfig>();
		GeofenceSettings()
			: base(createIfNotExists: false)
		{
		}

		/// <summary>
		/// Returns false for empty names and for names not in the list.
		/// </summary>
		public bool Get(string name)
		{
			bool isDisabled = false;

			if (!string.IsNullOrEmpty(name))
			{
				name = name.ToLower();

				var config = Configs.Where(n => n.Name == name).FirstOrDefault();

				if (config != null)
				{
					isDisabled = config.Disabled;
				}
			}

			return isDisabled;
		}

		/// <summary>
		/// Updates the first matching entry or adds one; empty names change nothing and do not
		/// save.
		/// </summary>
		public void Set (string name, bool disabled)
		{
			if (!string.IsNullOrEmpty(name))
			{
				name = name.ToLower();

				var config = Configs.Where(n => n.Name == name).FirstOrDefault();

				if (config != null)
				{
					config.Disabled = disabled;
				}
				else {
					Configs.Add(new GeofenceConfig(){Name=name, Disabled=disabled});
				}

				this.Save ();
			}
		}

		public void Remove (string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				name = name.ToLower ();

				var config = Configs.Where(n => n.Name == name).FirstOrDefault();

				if (config != null)
				{
					Configs.Remove(config);
				}

				// Saves even when no entry matched.
				this.Save();
			}
		}
	}

	public class GeofenceConfig
	{
		/// <summary>
		/// Name of the geofence (when stored in xml will be lower case)
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Whether or not reporting of breaching this geofence has been disabled by the pilot
		/// </summary>
		public bool Disabled { get; set; }
	}
}
