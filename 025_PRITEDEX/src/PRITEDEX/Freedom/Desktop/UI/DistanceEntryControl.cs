/*
 * Distance entry field whose display unit comes from the current unit settings when the control is
 * built.
 */
using PRITEDEX.Freedom.Settings;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class DistanceEntryControl : UnitEntryControl<DistanceUnit>
    {
        public DistanceEntryControl()
            : base(Distance.Zero, UnitSettings.Current.DistanceUnit)
        {
        }

        public Distance Value
        {
            get
            {
                // Reads through the base Unit getter, which may reparse the text.
                return (Distance) Unit;
            }
            set
            {
                Unit = value;
            }
        }
    }
}
