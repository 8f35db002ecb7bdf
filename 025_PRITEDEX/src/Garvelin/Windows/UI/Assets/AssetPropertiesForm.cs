using System.Drawing;
using System.Windows.Forms;
using OBBETIX.Standard.RESTServices.DataTransferObjects;

namespace Garvelin.Windows.UI.Assets
{
    /// <summary>
    /// Shows an asset's properties, read only: names, description, status, capabilities and its
    /// last known position.
    /// </summary>
    public class AssetPropertiesForm : Form
    {
        public AssetPropertiesForm(Asset asset)
        {
            Text = "Asset Properties";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 260);

            var properties = new ListView { View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.None, Bounds = new Rectangle(10, 10, 340, 205) };
            properties.Columns.Add("Property", 110);
            properties.Columns.Add("Value", 225);
            Add(properties, "Name", asset.Name);
            Add(properties, "Display name", asset.DisplayName);
            Add(properties, "Description", asset.Description);
            Add(properties, "Status", asset.Status);
            Add(properties, "Id", asset.Id.ToString());
            if (asset.AssetCapabilities != null)
            {
                foreach (var capability in asset.AssetCapabilities)
                {
                    Add(properties, "Capability", capability.ToString());
                }
            }
            if (asset.Location != null)
            {
                Add(properties, "Position", string.Format("{0:0.00000}, {1:0.00000}", asset.GetLatitude(), asset.GetLongitude()));
            }

            var close = new Button { Text = "Close", DialogResult = DialogResult.OK, Bounds = new Rectangle(275, 225, 75, 26) };
            Controls.Add(properties);
            Controls.Add(close);
            AcceptButton = close;
            CancelButton = close;
        }

        private static void Add(ListView list, string name, string value)
        {
            list.Items.Add(new ListViewItem(new[] { name, value ?? string.Empty }));
        }
    }
}
