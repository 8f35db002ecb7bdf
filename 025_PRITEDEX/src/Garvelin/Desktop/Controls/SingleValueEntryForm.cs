using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// A small dialog that asks for one value: a prompt, a text box and OK / Cancel.
    /// </summary>
    public class SingleValueEntryForm : GarvelinBasicForm
    {
        private readonly TextBox _txtValue;

        private SingleValueEntryForm(string title, string prompt, string initialValue)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 100);

            var lblPrompt = new GarvelinLabel { Text = prompt, Location = new Point(12, 12), Size = new Size(296, 16) };
            _txtValue = new TextBox { Text = initialValue, Location = new Point(12, 32), Size = new Size(296, 20) };
            var btnOk = new GarvelinButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(152, 64), Size = new Size(75, 23) };
            var btnCancel = new GarvelinButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 64), Size = new Size(75, 23) };

            Controls.AddRange(new Control[] { lblPrompt, _txtValue, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// Asks for the value and hands it to onOk when the user confirms (not on Cancel).
        /// </summary>
        public static void Show(string title, string prompt, string initialValue, Action<string> onOk)
        {
            using (var form = new SingleValueEntryForm(title, prompt, initialValue))
            {
                if (form.ShowDialog() == DialogResult.OK && onOk != null)
                {
                    onOk(form._txtValue.Text);
                }
            }
        }
    }
}
