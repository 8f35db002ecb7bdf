using System;
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// A number setting: its name and a number box (whole numbers unless the setting is decimal).
    /// Each change is written to the setting at once.
    /// </summary>
    public class GarvelinNumericInputField : UserControl
    {
        private readonly NumberUserSetting _setting;
        private readonly Label _lblName;
        private readonly NumericUpDown _nudValue;

        public GarvelinNumericInputField(NumberUserSetting setting, string nameKey)
        {
            _setting = setting;

            _lblName = new Label { Text = VocabularyService.Instance.GetText(nameKey), Location = new Point(3, 6), Size = new Size(170, 16), Name = "_lblName" };
            // The range of int; a setting value outside it throws when assigned below.
            _nudValue = new NumericUpDown
            {
                Minimum = int.MinValue,
                Maximum = int.MaxValue,
                DecimalPlaces = setting.IsDecimal ? 3 : 0,
                Location = new Point(176, 3),
                Size = new Size(190, 20),
                Name = "_nudValue"
            };
            // Set before the handler is attached, so showing the current value does not write it
            // back.
            _nudValue.Value = setting.Value;
            Controls.Add(_lblName);
            Controls.Add(_nudValue);
            Size = new Size(370, 28);

            _nudValue.ValueChanged += OnValueChanged;
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            // Every change is written, including each arrow step, not only the final value.
            _setting.Value = _nudValue.Value;
        }
    }
}
