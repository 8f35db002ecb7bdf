/*
 * Filter settings of the airspace layer: an altitude ceiling on top of the base VectorFilters
 * settings, either loaded from saved settings or created with defaults.
 */
namespace PRITEDEX.Freedom.DataAccess.Airspace
{
    using PRITEDEX.Freedom.Settings;
    using Garvelin.Vector;

    public class AirspaceFilters : VectorFilters<AirspaceDefinition>
    {
        private int _maxAltitude;

        /// <summary>
        /// The highest altitude, in metres, up to which airspace is of interest.
        /// </summary>
        public int MaxAltitude
        {
            get { return _maxAltitude; }
            // Raises the filter-changed event only on a real change, so setting the same ceiling
            // twice notifies once.
            set
            {
                if (_maxAltitude == value)
                    return;
                _maxAltitude = value;
                InvokeFilterChanged();
            }
        }

        public static AirspaceFilters Load()
        {
            NotifyChangesOff();

            // When no settings come back, this falls back to Create's defaults: shown on the map,
            // with int.MaxValue as a ceiling that no altitude exceeds.
            AirspaceFilters filters = SettingsBase.Load<AirspaceFilters>(false);

            if (filters == null)
                filters = Create();

            NotifyChangesOn();

            return filters;
        }

        public static AirspaceFilters Create()
        {
            return new AirspaceFilters
            {
                ShowOnMap = true,
                MaxAltitude = int.MaxValue,
            };
        }
    }
}
