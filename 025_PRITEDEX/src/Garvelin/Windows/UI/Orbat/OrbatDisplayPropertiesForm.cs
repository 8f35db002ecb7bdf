using System.Drawing;
using System.Windows.Forms;
using Garvelin.Charts.Management;
using Garvelin.Core;

namespace Garvelin.Windows.UI.Orbat
{
    /// <summary>
    /// How the ORBAT is drawn on the map: AWES symbols or plain markers, RGB colours or the
    /// force colours, player ids shown, and how long a silent player stays on the map. OK saves
    /// the choices; the owner redraws the map.
    /// </summary>
    public class OrbatDisplayPropertiesForm : Form
    {
        private readonly IMapSceneManager _mapSceneManager;
        private readonly CheckBox _awesMode;
        private readonly CheckBox _rgbColours;
        private readonly CheckBox _showIds;
        private readonly NumericUpDown _timeout;

        public OrbatDisplayPropertiesForm(IMapSceneManager mapSceneManager)
        {
            _mapSceneManager = mapSceneManager;

            Text = "ORBAT Display Properties";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 170);

            _awesMode = new CheckBox { Text = "AWES symbols", Checked = SettingsManager.OrbatAwesMode, Bounds = new Rectangle(12, 10, 270, 22) };
            _rgbColours = new CheckBox { Text = "RGB colours", Checked = SettingsManager.OrbatRgbColour, Bounds = new Rectangle(12, 36, 270, 22) };
            _showIds = new CheckBox { Text = "Show player ids", Checked = SettingsManager.OrbatShowIds, Bounds = new Rectangle(12, 62, 270, 22) };
            var timeoutLabel = new Label { Text = "Player timeout (s)", Bounds = new Rectangle(12, 94, 130, 20) };
            _timeout = new NumericUpDown { Minimum = 0, Maximum = 86400, Value = System.Math.Max(0, System.Math.Min(86400, SettingsManager.OrbatTimeout)), Bounds = new Rectangle(150, 92, 80, 20) };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(130, 132, 75, 26) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(213, 132, 75, 26) };
            Controls.AddRange(new Control[] { _awesMode, _rgbColours, _showIds, timeoutLabel, _timeout, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (DialogResult == DialogResult.OK)
            {
                SettingsManager.OrbatAwesMode = _awesMode.Checked;
                SettingsManager.OrbatRgbColour = _rgbColours.Checked;
                SettingsManager.OrbatShowIds = _showIds.Checked;
                SettingsManager.OrbatTimeout = (int)_timeout.Value;
                _mapSceneManager.RefreshDynamicLayer();
            }
        }
    }
}
