using System.Drawing;
using System.Windows.Forms;
using OBBETIX.Standard.RESTServices.DataTransferObjects;

namespace Garvelin.Windows.UI.Assets
{
    /// <summary>
    /// Asks for a new alias (display name) of an asset; OK gives it in Result.
    /// </summary>
    public class AssetAliasEditorForm : Form
    {
        private readonly TextBox _alias;

        public AssetAliasEditorForm(Asset asset)
        {
            Text = "Change Alias";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 90);

            var label = new Label { Text = asset.Name, Bounds = new Rectangle(10, 10, 280, 18) };
            _alias = new TextBox { Text = asset.DisplayName, Bounds = new Rectangle(10, 30, 280, 20) };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(130, 58, 75, 26) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, 58, 75, 26) };
            Controls.AddRange(new Control[] { label, _alias, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The alias entered.
        /// </summary>
        public string Result
        {
            get { return _alias.Text.Trim(); }
        }
    }
}
