/*
 * Lays setting fields out in one scrolling column: AddControl puts each field into a flow panel
 * that fills the control, so fields appear top to bottom in the order they are added.
 */
using System.Windows.Forms;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// A scrolling column of setting fields, in the order they are added.
    /// </summary>
    public class GarvelinSettingsControl : UserControl
    {
        private readonly FlowLayoutPanel _flpFields;

        public GarvelinSettingsControl()
        {
            // With WrapContents off every field stays in a single column, and AutoScroll gives a
            // scroll bar once the fields are taller than the control.
            _flpFields = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true,
                Name = "_flpFields"
            };
            Controls.Add(_flpFields);
        }

        public void AddControl(UserControl control)
        {
            _flpFields.Controls.Add(control);
        }
    }
}
