/*
 * Holds the display filters for airfields, loaded from saved settings or created with defaults
 * when none exist.
 */
namespace PRITEDEX.Freedom.DataAccess.Airfields
{
    using System.Xml.Serialization;
    using PRITEDEX.Freedom.Settings;
    using Garvelin.Vector;

    public class AirfieldFilters : VectorFilters<AirfieldDefinition>
    {
        public override bool DoDisplay(AirfieldDefinition entity)
        {
            return base.DoDisplay(entity);
        }

        public static AirfieldFilters Load()
        {
            // Change notifications stay off while settings load or defaults are created, so
            // building the object does not announce changes.
            NotifyChangesOff();

            AirfieldFilters filters = SettingsBase.Load<AirfieldFilters>(false);

            // A null result from the settings loader means nothing was saved, and the default
            // filters are used instead.
            if (filters == null)
                filters = Create();

            NotifyChangesOn();

            return filters;
        }

        public static AirfieldFilters Create()
        {
            return new AirfieldFilters
            {
                ShowOnMap = true,
            };
        }
    }
}
