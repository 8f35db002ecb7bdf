/*
 * Remembers, for each side panel name, whether that panel is collapsed, as one shared instance
 * loaded from its user-level file or created empty. Lookups ignore case and report false for
 * unknown panels. SetPanelSetting updates an existing entry or appends a new one, then saves at
 * once.
 */
using System;
using System.Collections.Generic;
using Garvelin.Common;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Core;
using Garvelin.IO.Serialisation;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Settings
{
	public class SidePanelSettings: SettingsBase
	{
		[NotNull]
		public static readonly SidePanelSettings Current;

		#region Private Methods
		/// <summary>
		/// A linear, case-insensitive search using current-culture comparison. It returns the first
		/// entry whose name matches, so a later duplicate added through AddPanel is never read.
		/// </summary>
		private bool FindSetting(string panelName, out PanelSetting setting)
		{
			var found = false;
			setting = null;
			foreach(var config in _configuations)
			{
				if(string.Compare(config.PanelName, panelName, true) == 0)
				{
					setting = config;
					found = true;
					break;
				}
			}

			return found;
		}
		#endregion

		#region Properties
		/// <summary>
		/// XmlIgnore keeps this out of the saved file.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool IsInitialCreation { get; private set; }
		#endregion

		#region Constructors
		static SidePanelSettings()
		{
			try
			{
				Current = Load<SidePanelSettings>();
		
				// always keep this option
				if(Current == null)
					Current = new SidePanelSettings();
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("Error loading settings", ex);
				throw;
			}
		}

		private List<PanelSetting> _configuations = new List<PanelSetting>();

		/// <summary>
		/// Panels returns the live list rather than a copy, so changes made through it are saved by
		/// the next Save.
		/// </summary>
		public List<PanelSetting> Panels
		{
			get { return _configuations; }
		}

		public SidePanelSettings() : base(false)
		{
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// An unknown panel reports false, meaning not collapsed.
		/// </summary>
		public bool GetPanelSetting(string panelName)
		{
			var isCollapsed = false;

			PanelSetting setting;
			if(FindSetting(panelName, out setting))
			{
				isCollapsed = setting.IsCollapsed;
			}
	
			return isCollapsed;
		}

		/// <summary/>
		public void SetPanelSetting(string panelName, bool isCollapsed)
		{
			PanelSetting setting;
			if(FindSetting(panelName, out setting))
			{
				setting.IsCollapsed = isCollapsed;
			}
			else
			{
				// create a new config
				setting = new PanelSetting
				{
					PanelName = panelName,
					IsCollapsed = isCollapsed,
				};

				// add to our collection
				_configuations.Add(setting);
			}

			// save it back immediately
			Save();
		}

		/// <summary/>
		public void AddPanel(PanelSetting config)
		{
			// Appends without checking for an existing name and does not save.
			_configuations.Add(config);
		}
		#endregion
	}

	/// <summary>
	/// One panel's stored state. FindSetting compares PanelName without regard to case.
	/// </summary>
	public class PanelSetting
	{
		/// <summary/>
		public string PanelName { get; set; }

		/// <summary/>
		public bool IsCollapsed { get; set; }
	}
}
