/*
 * Read-only description of one installed application: install source and location, display name,
 * publisher, icon, uninstall command text, version and install date. All eight values are strings
 * stored exactly as passed, with no parsing or validation. InstallDate and DisplayVersion
 * therefore keep whatever text form the caller read, and null values stay null. Only getters are
 * exposed, so an instance cannot change after construction.
 */
namespace PRITEDEX.Freedom.Domain
{
	public class InstalledApplication : IInstalledApplication
	{
		#region Variables declaration

		private string _installSource;
		private string _installLocation;
		private string _displayName;
		private string _publisher;
		private string _displayIcon;
		private string _uninstallString;
		private string _displayVersion;
		private string _installDate;

		#endregion

		#region Constructor

		/// <summary>
		/// Arguments map one-to-one onto the getters in the same order; they are all adjacent
		/// strings, so swapping two of them still compiles.
		/// </summary>
		public InstalledApplication(string installSource, string installLocation, string displayName,
			string publisher, string displayIcon, string uninstallString, string displayVersion, string installDate)
		{
			_installSource = installSource;
			_installLocation = installLocation;
			_displayName = displayName;
			_publisher = publisher;
			_displayIcon = displayIcon;
			_uninstallString = uninstallString;
			_displayVersion = displayVersion;
			_installDate = installDate;
		}

		#endregion

		#region Property declaration

        public string InstallSource
        {
            get { return _installSource; }
        }

        public string InstallLocation
        {
            get { return _installLocation; }
        }

        public string DisplayName
        {
            get { return _displayName; }
        }

        public string Publisher
        {
            get { return _publisher; }
        }

        public string DisplayIcon
        {
            get { return _displayIcon; }
        }

        public string UninstallString
        {
            get { return _uninstallString; }
        }

        public string DisplayVersion
        {
            get { return _displayVersion; }
        }

        public string InstallDate
        {
            get { return _installDate; }
        }

		#endregion
	}
}
