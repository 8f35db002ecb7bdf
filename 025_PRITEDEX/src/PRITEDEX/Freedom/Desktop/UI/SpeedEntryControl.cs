using PRITEDEX.Freedom.Settings;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Desktop.UI
{
	/// <summary>
	/// Speed entry box whose starting units come from the airspeed setting in the current unit
	/// settings, read once when the control is created.
	/// </summary>
	public class SpeedEntryControl : UnitEntryControl<SpeedUnit>
	{
        #region Methods (1)

        // Public Methods (1) 

        /// <summary>
		/// Initializes a new instance of the <see cref="SpeedEntryControl"/> class.
		/// </summary>
		public SpeedEntryControl()
            : base(Speed.Zero, UnitSettings.Current.AirspeedUnit)
		{
		}
        #endregion Methods

        #region Properties (1)

        // Public Properties (1) 

        /// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public Speed Value
		{
			get
			{
				return (Speed)Unit;
			}
			set
			{
				Unit = value;
			}
		}
        #endregion Properties
    }
}
