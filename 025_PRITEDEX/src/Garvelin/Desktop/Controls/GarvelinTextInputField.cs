/*
 * Shows one text setting as a name label beside a text box and writes the box's text back to the
 * setting on every keystroke, with no separate confirm step or validation; a password setting is
 * masked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// A text setting: its name and a text box (masked for passwords). Each edit is written to the
    /// setting at once.
    /// </summary>
    public class GarvelinTextInputField : UserControl
    {
        private readonly TextUserSetting _setting;
        private readonly Label _lblName;
        private readonly TextBox _txtValue;

        public GarvelinTextInputField(TextUserSetting setting, string nameKey)
        {
            _setting = setting;

            _lblName = new Label { Text = VocabularyService.Instance.GetText(nameKey), Location = new Point(3, 6), Size = new Size(170, 16), Name = "_lblName" };
            _txtValue = new TextBox { Text = setting.Value, UseSystemPasswordChar = setting.IsPassword, Location = new Point(176, 3), Size = new Size(190, 20), Name = "_txtValue" };
            Controls.Add(_lblName);
            Controls.Add(_txtValue);
            Size = new Size(370, 28);

            // Subscribed only after Text was filled from setting.Value, so that initial fill is
            // not written back to the setting.
            _txtValue.TextChanged += OnTextChanged;
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            _setting.Value = _txtValue.Text;
        }
    }
}
