using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// A setting chosen from the members of an enum: its name and a drop-down of the allowed
    /// members (vocabulary texts of "EnumType.Member"). A choice is written to the setting at once.
    /// </summary>
    public class GarvelinEnumInputField : UserControl
    {
        private readonly EnumUserSetting _setting;
        private readonly List<EnumFieldWrapper> _options = new List<EnumFieldWrapper>();
        private readonly Label _lblName;
        private readonly ComboBox _cmbValue;

        public GarvelinEnumInputField(EnumUserSetting setting, string nameKey)
        {
            _setting = setting;
            var vocab = VocabularyService.Instance;

            _lblName = new Label { Text = vocab.GetText(nameKey), Location = new Point(3, 6), Size = new Size(170, 16), Name = "_lblName" };
            _cmbValue = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(176, 3), Size = new Size(190, 21), Name = "_cmbValue" };
            Controls.Add(_lblName);
            Controls.Add(_cmbValue);
            Size = new Size(370, 28);

            foreach (var option in setting.Options)
            {
                // Kept in the same order as the combo box items, so SelectedIndex picks the
                // matching option.
                _options.Add(option);
                _cmbValue.Items.Add(vocab.GetText(option.Name));

                // Selected before the handler is attached, so showing the current value does not
                // write it back. If no option matches, nothing is selected.
                if (option.Value == setting.Value.Value)
                    _cmbValue.SelectedIndex = _cmbValue.Items.Count - 1;
            }

            _cmbValue.SelectedIndexChanged += OnValueSelected;
        }

        private void OnValueSelected(object sender, EventArgs e)
        {
            // SelectedIndex is -1 while nothing is selected; the setting is left as it is.
            if (_cmbValue.SelectedIndex >= 0)
                _setting.Value = _options[_cmbValue.SelectedIndex];
        }
    }
}
