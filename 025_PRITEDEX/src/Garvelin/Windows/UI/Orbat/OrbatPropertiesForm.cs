using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Garvelin.Windows.UI.Orbat
{
    /// <summary>
    /// Shows the properties of one item of the ORBAT or situational picture, read only.
    /// </summary>
    public class OrbatPropertiesForm : Form
    {
        protected OrbatPropertiesForm(string title, object item)
        {
            Text = title;
            ShowInTaskbar = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 420);

            if (item != null)
            {
                TypeDescriptor.AddAttributes(item, new ReadOnlyAttribute(true));
            }

            var grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false, SelectedObject = item };
            var close = new Button { Text = "Close", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(grid);
            Controls.Add(close);
            AcceptButton = close;
            CancelButton = close;
        }
    }
}
