using PRITEDEX.Freedom.Settings;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// The starting units come from the lever-arm weight unit setting, read once at construction.
    /// </summary>
    public class WeightEntryControl : UnitEntryControl<WeightUnit>
    {
        /// <summary>
        /// Initialises a new instance of the WeightEntryControl class.
        /// </summary>
        public WeightEntryControl()
            : base(Weight.Zero, UnitSettings.Current.LeverArmWeightUnit)
        {
        }
        
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public Weight Value
        {
            get
            {
                // Text that is invalid while the box is in error reads as a zero weight.
                return (Weight)Unit;
            }
            set
            {
                Unit = value;
            }
        }
    }
}
