using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Garvelin.Common;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Core;
using Garvelin.IO.Serialisation;
using PRITEDEX.Freedom.Domain;
using ErrorReport = Garvelin.Common.ErrorReporting.ErrorReport;

namespace PRITEDEX.Freedom.Settings
{
	/// <summary>
	/// Base for settings classes that persist as one XML file per type, either in the user settings
	/// directory or the per-machine directory.
	/// </summary>
	public class SettingsBase
	{
		#region Methods

		/// <summary />
		public SettingsBase(bool perMachine = false)
		{
			// Decides which directory Save writes to, so a loaded per-machine instance must keep
			// this set or it would be saved to the user directory.
			_perMachine = perMachine;
		}

		/// <summary>
		/// A user-level settings object; when createIfNotExists is false, Save only rewrites a
		/// file that is already there and never creates one.
		/// </summary>
		public SettingsBase(bool createIfNotExists, bool perMachine = false)
			: this(perMachine)
		{
			_createIfNotExists = createIfNotExists;
		}

		/// <summary />
		internal static void Save(SettingsBase settings)
		{
			// ensure that the directory exists
			if ( !Directory.Exists(SystemSettings.Current.SettingsDirectory) ) Directory.CreateDirectory(SystemSettings.Current.SettingsDirectory);

			// save the settings object lock
			lock ( settings )
			{
				// save the settings object
				XmlSerialisationSupport.SerialiseToFile(settings, GetFilePath(settings.GetType()));
			}
		}

		/// <summary />
		internal static void SavePerMachine(SettingsBase settings)
		{
			// ensure that the directory exists
			if ( !Directory.Exists(SystemSettings.Current.MachineSettingsDirectory) ) Directory.CreateDirectory(SystemSettings.Current.MachineSettingsDirectory);

			// save the settings object lock
			lock ( settings )
			{
				// save the settings object
				XmlSerialisationSupport.SerialiseToFile(settings, GetPerMachineFilePath(settings.GetType()));
			}
		}

		/// <summary />
		protected static string GetFilePath(Type type) { return Path.Combine(SystemSettings.Current.SettingsDirectory, GetFileName(type)); }

		/// <summary />
		protected static string GetPerMachineFilePath(Type type)
		{
			// Per-machine files share the naming rule of user files and differ only by directory.
			return Path.Combine(SystemSettings.Current.MachineSettingsDirectory, GetFileName(type));
		}

		/// <summary />
		[NotNull]
		public static string GetFileName([NotNull] Type type)
		{
			// The file name is derived only from the type, so two settings types with the same
			// simple name write to the same file.
			string typeName;
			// For a generic type the first type argument becomes part of the name, for example
			// Settings`1 of Foo gives "Settings_Foo.xml"; any further arguments are ignored.
			if ( type.GetGenericArguments() != null && type.GetGenericArguments().Length > 0 )
			{
				// Settings & its parameter
				typeName = string.Format("{0}_{1}", type.Name.Replace("`1", ""), type.GetGenericArguments()[0].Name);
			}
			else
			{
				// Settings only
				typeName = type.Name;
			}

			// A non-generic type such as DesktopSettings gives "DesktopSettings.xml".
			return string.Format("{0}.xml", typeName);
		}

		/// <summary />
		public static T Load<T>(bool perMachine = false) where T : SettingsBase
		{
			// The per-machine flag is not serialised with the object, so it is reapplied after
			// loading.
			if ( perMachine )
			{
				// A missing or unreadable file gives null, and the caller then decides on
				// defaults.
				var result = Load<T>(GetPerMachineFilePath(typeof(T)));
				if ( result != null ) result._perMachine = true;
				return result;
			}
			else
			{
				// A user-level load leaves the flag at its default of false.
				return Load<T>(GetFilePath(typeof(T)));
			}
		}

		/// <summary>
		/// Loads the user-level file of T, or null when it is missing or unreadable; the result
		/// keeps createIfNotExists for its saves (see the constructor).
		/// </summary>
		public static T Load<T>(bool createIfNotExists, bool perMachine = false) where T : SettingsBase
		{
			var result = Load<T>(perMachine);
			if ( result != null ) result._createIfNotExists = createIfNotExists;
			return result;
		}

		/// <summary>
		/// Set by the constructor or by Load; read only when saving.
		/// </summary>
		private bool _perMachine;

		/// <summary>
		/// Whether Save may create the file; set by the constructor or by Load.
		/// </summary>
		private bool _createIfNotExists = true;

		/// <summary />
		public event EventHandler Loaded;

		/// <summary />
		public event EventHandler PreSave;

		/// <summary />
		public static T Load<T>(string fileName) where T : SettingsBase
		{
			// load the settings object
			if ( !File.Exists(fileName) )
				return null;

			// Read and deserialisation errors are logged and reported as null, not thrown, so a
			// corrupt file behaves like a missing one.
			try
			{
				var result = XmlSerialisationSupport.DeserialiseFromFile<T>(fileName);
				// Subscribers attached after deserialisation, such as the static PreSave handlers,
				// are not yet present when Loaded is raised here.
				if ( result != null ) result.OnLoad();
				return result;
			}
			catch ( Exception ex )
			{
				// The message carries only the type name, not the file path.
				Logging.Instance.LogError("Failed to load " + typeof(T).Name, ex);
			}

			// Reached only when loading threw.
			return null;
		}

		/// <summary />
		public void Save()
		{
			// Raised before writing, so handlers can copy values out or adjust the object before
			// it is serialised.
			if(PreSave != null)
				PreSave(this, EventArgs.Empty);

			// A settings type that may not create its file leaves a missing one missing.
			if(!_createIfNotExists && !File.Exists(_perMachine ? GetPerMachineFilePath(GetType()) : GetFilePath(GetType())))
				return;

			// Picks the directory from the per-machine flag captured at construction or load.
			if(_perMachine)
				SavePerMachine(this);
			else
				Save(this);
		}

		/// <summary />
		protected internal virtual void OnLoad()
		{
			// Overrides must call the base to keep the Loaded event firing.
			if(Loaded != null)
				Loaded(this, EventArgs.Empty);
		}

		/// <summary />
		public virtual string OverideSettingNameKey(string key)
		{
			// Default keeps the display key unchanged; subclasses map a key to another name.
			return key;
		}

		/// <summary />
		public IList<UserSetting> GetUserSettings()
		{
			// Builds the editable options shown on a settings screen, one per supported public
			// property.
			var result = new List<UserSetting>();

			// Only public instance properties are considered, including inherited ones.
			var properties = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);

			// Class-level overrides replace a property's own exclusion attribute, and the last
			// matching override wins.
			var overrideAttributes = System.Linq.Enumerable.ToList(GetType().GetCustomAttributes<OverrideExcludeOptionAttribute>(true));

			for(var i = 0; i < properties.Length; i++)
			{
				var propertyInfo = properties[i];

				// Defensive skip; reflection does not normally return null entries.
				if(propertyInfo == null) continue;

				// A property with no exclusion attribute stays included on every device type.
				var excludeAttribute = propertyInfo.GetCustomAttributes(typeof(ExcludeOptionAttribute), true).First() as ExcludeOptionAttribute;

				var overrideAttribute = System.Linq.Enumerable.LastOrDefault(overrideAttributes, attribute => attribute.Option == propertyInfo.Name);

				// replace with overriden attribute
				if(overrideAttribute != null)
					excludeAttribute = overrideAttribute;

				// only add if valid for the current device type
				if(excludeAttribute != null && (excludeAttribute.Condition & SystemSettings.Current.DeviceVersion.DeviceType) != 0) continue;

				var developerSetting = propertyInfo.GetCustomAttributes(typeof(DeveloperSettingAttribute), true).First() as DeveloperSettingAttribute;

				// Developer-only options appear only while developer mode is on.
				if(developerSetting != null && !SettingsManager.DeveloperMode) continue;

				var passwordAttributes = propertyInfo.GetCustomAttributes(typeof(PasswordAttribute), true).First() as PasswordAttribute;

				var isPassword = passwordAttributes != null;

				UserSetting setting;

				// The property type selects the editor; any other type, such as OnOff unless it is
				// an enum, gets no option.
				if(propertyInfo.PropertyType.IsEnum)
					setting = new EnumUserSetting(this, propertyInfo);
				else if(propertyInfo.PropertyType == typeof(string))
					setting = new TextUserSetting(this, propertyInfo, isPassword);
				else if(propertyInfo.PropertyType == typeof(int) ||
						propertyInfo.PropertyType == typeof(float) ||
						propertyInfo.PropertyType == typeof(double) ||
						propertyInfo.PropertyType == typeof(decimal))
					setting = new NumberUserSetting(this, propertyInfo, propertyInfo.PropertyType != typeof(int));
				else if(propertyInfo.PropertyType == typeof(Distance))
					setting = new DistanceUserSetting(this, propertyInfo);
				else if(propertyInfo.PropertyType == typeof(DateTime))
					setting = new DateTimeUserSetting(this, propertyInfo);
				else if(propertyInfo.PropertyType == typeof(bool))
					setting = new BooleanUserSetting(this, propertyInfo);
				else
					setting = null;

				// Unsupported property types are dropped silently.
				if(setting == null)
					continue;

				// set the sort order
				var orderAttribute = propertyInfo.GetCustomAttributes(typeof(OrderAttribute), true).First() as OrderAttribute;

				// Properties without an Order attribute take int.MaxValue.
				setting.Order = orderAttribute == null ? int.MaxValue : orderAttribute.Order;

				result.Add(setting);
			}

			// The comparison is ascending, so lower Order values come first.
			result.Sort((x, y) => x.Order.CompareTo(y.Order));

			return result;
		}
		#endregion
	}
}
