using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// Volume entry box that always starts in gallons, whatever the unit settings say.
    /// </summary>
    public class VolumeEntryControl : UnitEntryControl<VolumeUnit>
    {
        #region Constructors (1)

        /// <summary>
        /// Initialises a new instance of the VolumeEntryControl class.
        /// </summary>
        public VolumeEntryControl()
            : base(Volume.Zero, VolumeUnit.USGallons)
        {
        }

        #endregion Constructors

        #region Properties (1)

        // Public Properties (1) 

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public Volume Value
        {
            get
            {
                // Text that is invalid while the box is in error reads as a zero volume.
                return (Volume) Unit;
            }
            set
            {
                Unit = value;
            }
        }

        #endregion Properties
    }
}
