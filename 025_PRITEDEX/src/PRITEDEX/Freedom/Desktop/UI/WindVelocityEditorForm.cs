/*
 * Shows the wind velocity editor in a borderless popup placed just below a text box and passes its
 * changes on. The form's WindVelocityChanged relays the control's event with the form as sender
 * and the same arguments. The popup closes when input is completed, when it is deactivated or
 * loses focus, or when it is hidden. On deactivation it first pushes the current values out once
 * more.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Desktop.UI
{
    internal class WindVelocityEditorForm : Form
    {
        private readonly WindVelocityEditorControl _windVelocityEditor;
        private readonly Point _location;

        public event EventHandler<WindVelocityEditorControl.WindVelocityEventArgs> WindVelocityChanged;

        /// <summary>
        /// Converts the box's location from its parent's client coordinates to screen coordinates
        /// and adds the box height, so the popup opens directly beneath it, starting from the box
        /// text parsed by WindVelocity.FromString.
        /// </summary>
        public static WindVelocityEditorForm ForTextBox(TextBox textBox)
        {
            Point windVelocityEditorFormLocation = textBox.Parent.PointToScreen(textBox.Location);
            windVelocityEditorFormLocation.Y += textBox.Height;

            return new WindVelocityEditorForm(windVelocityEditorFormLocation, WindVelocity.FromString(textBox.Text));
        }

        public WindVelocityEditorForm(Point location, WindVelocity initialWindVelocity)
        {
            SuspendLayout();

            _windVelocityEditor = new WindVelocityEditorControl { Dock = DockStyle.Fill, WindVelocity = initialWindVelocity };
            _windVelocityEditor.WindVelocityChanged += _windVelocityEditor_WindVelocityChanged;
            _windVelocityEditor.WindVelocityEnteredComplete += _windVelocityEditor_WindVelocityEntered;
            Width = _windVelocityEditor.Width;
            Height = _windVelocityEditor.Height;

            // Adding the negative XOffset moves the form left so the direction entry lines up with
            // the box's left edge; for example, a box at screen X 300 gives a form X of 300 +
            // (-86) = 214.
            location.X += _windVelocityEditor.XOffset;
            _location = location;

            Controls.Add(_windVelocityEditor);
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;

            ResumeLayout(false);
        }

        private void _windVelocityEditor_WindVelocityEntered(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Raises a final WindVelocityChanged from the current entries before closing, so a
        /// subscriber sees the latest values even when the popup is dismissed by clicking
        /// elsewhere.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            _windVelocityEditor.UpdateWindVelocity();

            base.OnDeactivate(e);
            Close();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Close();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The screen point stored by the constructor is applied only once the form is shown,
            // and then focus goes to the direction entry.
            Location = _location;

            _windVelocityEditor.SetFocus();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (!Visible)
            {
                Close();
            }
        }

        private void _windVelocityEditor_WindVelocityChanged(object sender, WindVelocityEditorControl.WindVelocityEventArgs e)
        {
            if (WindVelocityChanged != null)
            {
                WindVelocityChanged.Invoke(this, e);
            }
        }

        public WindVelocity WindVelocity
        {
            get { return _windVelocityEditor.WindVelocity; }
            set { _windVelocityEditor.WindVelocity = value; }
        }
    }
}
