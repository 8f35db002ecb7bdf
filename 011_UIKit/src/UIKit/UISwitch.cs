/*
 * A switch view backed by a check box. Clicking the box raises TouchUpInside on this view, and On
 * maps to the box's checked state.
 */
using System;
using System.Windows.Forms;

namespace UIKit
{
    public class UISwitch
        : UIView
    {
        private readonly CheckBox _checkBox;

        public UISwitch()
            : base()
        {
            Dock = DockStyle.None;
            _checkBox = new CheckBox();
            _checkBox.Click += _checkBox_Click;
            Controls.Add(_checkBox);
        }

        private void _checkBox_Click(object sender, EventArgs e)
        {
            FireEvent(UIControlEvent.TouchUpInside);
        }

        public bool On
        {
            // Only Checked counts as on, so an indeterminate box reads as off.
            get => _checkBox.CheckState == CheckState.Checked;
            set => _checkBox.CheckState = value ? CheckState.Checked : CheckState.Unchecked;
        }

        public void SetState(bool newState, bool animated)
        {
            On = newState;
        }
    }
}
