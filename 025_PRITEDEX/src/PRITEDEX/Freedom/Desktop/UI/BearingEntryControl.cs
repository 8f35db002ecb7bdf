using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// A entry control for bearings.
    /// </summary>
    public class BearingEntryControl : UnitEntryControl<BearingUnit>
    {
        /// <summary>
        /// Initialises a new instance of the BearingEntryControl class.
        /// </summary>
        public BearingEntryControl()
            : base(Bearing.Zero, BearingUnit.Degrees)
        {
            // Whole numbers only. This also sets the format to "0".
            AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.Numeric;
            AutoNormalise = true;
        }

        /// <summary>
        /// Gets/ Sets whether to auto normalise values, i.e. wrap from 0->360, 360->0
        /// </summary>
        public bool AutoNormalise { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public Bearing Value
        {
            get
            {
                Bearing value = (Bearing) Unit;
                // Normalisation applies on both read and write. A typed value is normalised when
                // read, even though its text is not rewritten.
                return AutoNormalise ? value.Normalise() : value;
            }
            set
            {
                Unit = AutoNormalise ? value.Normalise() : value;
            }
        }
    }
}
