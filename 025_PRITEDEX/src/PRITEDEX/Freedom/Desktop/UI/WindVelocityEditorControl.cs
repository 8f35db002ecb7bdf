/*
 * Edits a wind velocity through a direction entry, a speed entry and an editable compass that are
 * kept in step. A value change in either entry runs UpdateWindVelocity, which points the compass
 * at the entered direction and raises WindVelocityChanged with both current values. A compass
 * change is written back into the direction entry. Tabbing past the speed entry raises
 * WindVelocityEnteredComplete.
 */
using System;
using System.Windows.Forms;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public partial class WindVelocityEditorControl : UserControl
    {
        public event EventHandler<WindVelocityEventArgs> WindVelocityChanged;

        public event EventHandler WindVelocityEnteredComplete;


        #region Constructor

        public WindVelocityEditorControl()
        {
            InitializeComponent();
            BorderStyle = BorderStyle.FixedSingle;
        }
        #endregion Constructor

        /// <summary>
        /// Called only when focus enters the zero-size exit button, which follows the speed entry
        /// in tab order, so tabbing out of speed counts as finishing input.
        /// </summary>
        private void _txtWindSpeedKnots_LostFocus()
        {
            if (WindVelocityEnteredComplete != null)
            {
                WindVelocityEnteredComplete.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Internal so the hosting form can publish the current values once more before it closes.
        /// </summary>
        internal void UpdateWindVelocity()
        {
            _compass.WindDirection = _txtWindDirectionDegrees.Value;
            _compass.Refresh();
            if (WindVelocityChanged != null)
            {
                WindVelocityChanged.Invoke(this, new WindVelocityEventArgs(new WindVelocity(_txtWindDirectionDegrees.Value, _txtWindSpeedKnots.Value)));
            }
        }

        private void _txtWindDirectionDegrees_TextChanged(object sender, EventArgs e)
        {
            UpdateWindVelocity();
        }

        private void _txtWindSpeedKnots_TextChanged(object sender, EventArgs e)
        {
            UpdateWindVelocity();
        }

        public void SetFocus()
        {
            _txtWindDirectionDegrees.ResetCursor();
            _txtWindDirectionDegrees.Focus();
        }

        /// <summary>
        /// The negated X of the direction entry (86 in the designer gives -86), so a host can shift
        /// left and line that entry up under a target point.
        /// </summary>
        public int XOffset
        {
            get { return _txtWindDirectionDegrees.Location.X*-1; }
        }

        public WindVelocity WindVelocity
        {
            get { return new WindVelocity(_txtWindDirectionDegrees.Value, _txtWindSpeedKnots.Value); }
            set
            {
                _txtWindDirectionDegrees.Value = value.Direction;
                _txtWindSpeedKnots.Value = value.Speed;

                _compass.WindDirection = value.Direction;
            }
        }

        public class WindVelocityEventArgs : EventArgs
        {
            public WindVelocityEventArgs(WindVelocity windVelocity)
            {
                WindVelocity = windVelocity;
            }

            public WindVelocity WindVelocity { get; private set; }
        }

        /// <summary>
        /// The value goes into the entry because UpdateWindVelocity and the WindVelocity getter
        /// read the entry, not the compass.
        /// </summary>
        private void _compass_WindDirectionWasChanged(object sender, EventArgs e)
        {
            _txtWindDirectionDegrees.Value = _compass.WindDirection;
        }

        private void _btnExit_Enter(object sender, EventArgs e)
        {
            _txtWindSpeedKnots_LostFocus();
        }
    }
}
