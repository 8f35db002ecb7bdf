using System;
using System.Linq;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
    /// <summary>
    /// A combo box whose drop-down is a list of check boxes; the box shows the checked items,
    /// comma separated. ComboClosed is raised when the list closes, after the user has ticked.
    /// </summary>
    public class GarvelinCheckboxDropDown : ComboBox
    {
        private readonly CheckedListBox _list;
        private readonly ToolStripDropDown _dropDown;

        /// <summary>
        /// Formats each item's text in the list and in the box.
        /// </summary>
        public event ListControlConvertEventHandler FormatCheckBoxes
        {
            add { _list.Format += value; }
            remove { _list.Format -= value; }
        }

        public event EventHandler ComboClosed;

        public GarvelinCheckboxDropDown()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            _list = new CheckedListBox { CheckOnClick = true, BorderStyle = BorderStyle.None, IntegralHeight = false };
            _list.ItemCheck += (s, e) => BeginInvokeIfCreated(RefreshText);

            var host = new ToolStripControlHost(_list) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false };
            _dropDown = new ToolStripDropDown { Padding = Padding.Empty, AutoClose = true };
            _dropDown.Items.Add(host);
            _dropDown.Closed += (s, e) =>
            {
                RefreshText();
                ComboClosed?.Invoke(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// The items of the check list (Add(item, isChecked)).
        /// </summary>
        public new CheckedListBox.ObjectCollection Items
        {
            get { return _list.Items; }
        }

        public CheckedListBox.CheckedItemCollection CheckedItems
        {
            get { return _list.CheckedItems; }
        }

        public new bool FormattingEnabled
        {
            get { return _list.FormattingEnabled; }
            set
            {
                _list.FormattingEnabled = value;
                base.FormattingEnabled = value;
            }
        }

        /// <summary>
        /// Shows the checked items, as the list formats them, in the box.
        /// </summary>
        public void RefreshText()
        {
            string text = string.Join(", ", _list.CheckedItems.Cast<object>().Select(item => _list.GetItemText(item)));
            base.Items.Clear();
            base.Items.Add(text);
            SelectedIndex = 0;
        }

        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            BeginInvokeIfCreated(ShowList);
        }

        private void ShowList()
        {
            DroppedDown = false;
            var host = (ToolStripControlHost)_dropDown.Items[0];
            host.Size = new System.Drawing.Size(Width, Math.Min(300, Math.Max(ItemHeight, _list.ItemHeight * _list.Items.Count + 4)));
            _dropDown.Show(this, 0, Height);
            _list.Focus();
        }

        private void BeginInvokeIfCreated(Action action)
        {
            if (IsHandleCreated)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
