/*
 * Keeps map filter and position state in one shared FilterSettings.Current. It is taken from
 * SettingsBase.Load, or from Create with both locations at (0, 0, 100) when Load returns null. A
 * load failure is logged and rethrown, which leaves the type unusable for the rest of the process.
 */
using System;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Core;

namespace PRITEDEX.Freedom.Settings
{
    public class FilterSettings : SettingsBase
    {
        #region Member Variables

        private bool _showAirspace = true;
        private bool _showNotams = true;
        private Location _centerOnLocation;
        private Location _lastGpsLocation;

        #endregion

        #region Static Properties

        [NotNull]
        public static readonly FilterSettings Current;

        #endregion

        #region Class Constructors

        static FilterSettings()
        {
            try
            {
                Current = Load<FilterSettings>() ?? Create();
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Error loading settings", ex);
                throw;
            }
        }

        internal FilterSettings()
        {
            // When the object is built through Create, its object initializer replaces both values
            // after this constructor runs.
            this.CenterOnLocation = new Location(51.603333, -1.444722, 0);
            // This assignment goes through the copying setter, so the two properties hold separate
            // Location objects with equal values.
            this.LastGpsLocation = this.CenterOnLocation;
        }

        #endregion

        #region Instance Properties

        public bool ShowAirspace
        {
            get { return _showAirspace; }
            set { _showAirspace = value; }
        }

        public bool ShowNotams
        {
            get { return _showNotams; }
            set { _showNotams = value; }
        }

        
        [ExcludeOption]
        public Location CenterOnLocation
        {
            get { return _centerOnLocation; }
            // A null value is ignored and the previous location is kept. A non-null value is
            // stored as a copy, so later edits to the caller's object do not reach this setting.
            // The getter, however, hands out the stored object itself.
            set
            {
                if (value != null)
                {
                    _centerOnLocation = value.Copy();
                }
            }
        }

        [ExcludeOption]
        public Location LastGpsLocation
        {
            get { return _lastGpsLocation; }
            set
            {
                if (value != null)
                {
                    _lastGpsLocation = value.Copy();
                }
            }
        }

        #endregion

        #region Static Methods

        private static FilterSettings Create()
        {
            return new FilterSettings()
            {
                CenterOnLocation = new Location(0, 0, 100),
                LastGpsLocation = new Location(0, 0, 100)
            };
        }

        #endregion
    }
}
