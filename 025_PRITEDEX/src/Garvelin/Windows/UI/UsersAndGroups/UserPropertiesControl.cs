using System.Drawing;
using System.Windows.Forms;

namespace Garvelin.Windows.UI.UsersAndGroups
{
    /// <summary>
    /// One member row of an operation: the alias (or user name) in bold, the user name and the
    /// class and operation the user belongs to, and whether the user is a superuser. A click
    /// anywhere on the row is a click on the control.
    /// </summary>
    public class UserPropertiesControl : UserControl
    {
        public UserPropertiesControl(string aliasOrUsername, string username, string classMissionName, bool superuser)
        {
            Size = new Size(235, 54);
            BorderStyle = BorderStyle.FixedSingle;
            Cursor = Cursors.Hand;

            var alias = new Label { Text = aliasOrUsername + (superuser ? " (superuser)" : string.Empty), Font = new Font(Font, FontStyle.Bold), AutoSize = false, Bounds = new Rectangle(4, 2, 225, 16) };
            var name = new Label { Text = username, AutoSize = false, Bounds = new Rectangle(4, 18, 225, 15) };
            var origin = new Label { Text = classMissionName, AutoSize = false, ForeColor = Color.DimGray, Bounds = new Rectangle(4, 34, 225, 15) };
            foreach (var label in new[] { alias, name, origin })
            {
                // Clicks on the labels reach the row's own Click handlers with the mouse arguments.
                label.MouseClick += (s, e) => OnClick(new MouseEventArgs(e.Button, e.Clicks, e.X + ((Control)s).Left, e.Y + ((Control)s).Top, e.Delta));
                Controls.Add(label);
            }
        }
    }
}
