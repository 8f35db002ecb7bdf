/*
 * Display filter for obstructions, saved and loaded through SettingsBase. Setting Type or
 * ShowPointsAsIcons to a new value raises a filter-changed notice, while setting the same value
 * again does nothing. DoDisplay first hides obstructions shorter than the shared
 * ObstructionFilterData.MinimumMetres, then defers to the base filter.
 */
using PRITEDEX.Freedom.Settings;
using Garvelin.Components.Common.Extensions;
using Garvelin.Vector;

namespace PRITEDEX.Freedom.DataAccess.Obstructions
{
    public class ObstructionFilters : VectorFilters<ObstructionDefinition2>
    {
        private ObstructionType _type;
        private bool _showPointsAsIcons;
        public ObstructionType Type
        {
            get { return _type; }
            set
            {
                if (_type == value)
                {
                    return;
                }
                _type = value;
                InvokeFilterChanged();
            }
        }

        public bool ShowPointsAsIcons
        {
            get { return _showPointsAsIcons; }
            set
            {
                if (_showPointsAsIcons == value)
                {
                    return;
                }
                _showPointsAsIcons = value;
                InvokeFilterChanged();
            }
        }

        public int ObstructionMinHeightMetres { get; set; }

        public override bool DoDisplay(ObstructionDefinition2 entity)
        {
            // A minimum of 0 or less switches the height test off. With a minimum of 30, Top 50
            // and Bottom 25 give a 25 m span, so the obstruction is hidden.
            if (ObstructionFilterData.MinimumMetres > 0 && entity.TopMetres - entity.BottomMetres < ObstructionFilterData.MinimumMetres)
            {
                return false;
            }
            return base.DoDisplay(entity);
        }

        public static ObstructionFilters Load()
        {
            // Change notices stay off while the settings load or Create sets Type, and come back
            // on before returning; with no saved settings, the default shows all four obstruction
            // types.
            NotifyChangesOff();
            var obstructionFilter = SettingsBase.Load<ObstructionFilters>(false);
            if (obstructionFilter == null)
            {
                obstructionFilter = Create();
            }
            NotifyChangesOn();
            return obstructionFilter;
        }

        private static ObstructionFilters Create()
        {
            return new ObstructionFilters
            {
                Type = ObstructionType.Single | ObstructionType.Multi
                    | ObstructionType.Line
                    | ObstructionType.Unknown,
            };
        }
    }
}
