using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Garvelin.Core;

namespace Garvelin.Windows.UI.Obstructions
{
    /// <summary>
    /// The obstruction warning settings: how far ahead and how close below the warnings look,
    /// the width along the route, the smallest obstruction, the warning cone, and how the warning
    /// shows. OK saves them.
    /// </summary>
    public class ObstructionSettingsForm : Form
    {
        private readonly List<Action> _save = new List<Action>();
        private int _top = 10;

        public ObstructionSettingsForm()
        {
            Text = "Obstruction Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            AddNumber("Warning time ahead (s)", SettingsManager.ObstructionWarningSecondsAhead, 0, 3600, v => SettingsManager.ObstructionWarningSecondsAhead = (int)v);
            AddNumber("Vertical warning threshold (m)", (decimal)SettingsManager.ObstructionVerticalWarningThresholdMetres, 0, 10000, v => SettingsManager.ObstructionVerticalWarningThresholdMetres = (float)v);
            AddNumber("Route width (m)", (decimal)SettingsManager.ObstructionRoutePlanWidthMetres, 0, 100000, v => SettingsManager.ObstructionRoutePlanWidthMetres = (float)v);
            AddNumber("Minimum obstruction height (m)", (decimal)SettingsManager.ObstructionMinHeightMetres, 0, 10000, v => SettingsManager.ObstructionMinHeightMetres = (float)v);
            AddNumber("Warning cone angle (degrees)", SettingsManager.ObstructionAlertConeAngleDegrees, 0, 180, v => SettingsManager.ObstructionAlertConeAngleDegrees = (int)v);
            AddNumber("Warning cone minimum width (m)", (decimal)SettingsManager.ObstructionAlertConeMinWidthMetres, 0, 100000, v => SettingsManager.ObstructionAlertConeMinWidthMetres = (float)v);
            AddCheck("Flash the screen on a warning", SettingsManager.ObstructionsAlertFlashScreen, v => SettingsManager.ObstructionsAlertFlashScreen = v);
            AddCheck("Show the threat indicator", SettingsManager.ObstructionThreatIndicatorEnabled, v => SettingsManager.ObstructionThreatIndicatorEnabled = v);
            AddCheck("Hide the threat indicator when clear", SettingsManager.AutoHideObstructionThreatIndicator, v => SettingsManager.AutoHideObstructionThreatIndicator = v);
            AddCheck("Show the cone of influence", SettingsManager.ObstructionConeOfInfluenceShow, v => SettingsManager.ObstructionConeOfInfluenceShow = v);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(172, _top + 8, 75, 26) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(255, _top + 8, 75, 26) };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(342, _top + 44);
        }

        private void AddNumber(string text, decimal value, decimal minimum, decimal maximum, Action<decimal> save)
        {
            var box = new NumericUpDown { Minimum = minimum, Maximum = maximum, DecimalPlaces = 0, Value = Math.Max(minimum, Math.Min(maximum, value)), Bounds = new Rectangle(240, _top, 90, 20) };
            Controls.Add(new Label { Text = text, Bounds = new Rectangle(10, _top + 3, 226, 18) });
            Controls.Add(box);
            _save.Add(() => save(box.Value));
            _top += 28;
        }

        private void AddCheck(string text, bool value, Action<bool> save)
        {
            var box = new CheckBox { Text = text, Checked = value, Bounds = new Rectangle(10, _top, 320, 22) };
            Controls.Add(box);
            _save.Add(() => save(box.Checked));
            _top += 26;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (DialogResult == DialogResult.OK)
            {
                _save.ForEach(save => save());
            }
        }
    }
}
