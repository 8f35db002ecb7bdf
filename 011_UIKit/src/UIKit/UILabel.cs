/*
 * A view that hosts a filling WinForms Label; the label carries the text, and its bounds act as
 * the Frame.
 */
using System.Windows.Forms;

namespace UIKit
{
    public class UILabel
        : UIView
    {
        private readonly Label _label;

        public UILabel()
            : base()
        {
            _label = new Label() { Dock = DockStyle.Fill };
            // Shows ampersands literally instead of turning them into access-key underlines.
            _label.UseMnemonic = false;
            Controls.Add(_label);
        }

        public override CoreGraphics.CGRect Frame
        {
            get => (CoreGraphics.CGRect)_label.Bounds;
            // Setting Frame resizes the inner label, not this view.
            set => _label.Bounds = UIView.RectangleFromCGRect(value);
        }

        public bool AdjustsFontSizeToFitWidth
        {
            get;
            set;
        }

        public bool AdjustsLetterSpacingToFitWidth
        {
            get;
            set;
        }

        public string Text
        {
            get => _label.Text;
            set => _label.Text = value;
        }

        public UIColor TextColor { get; set; }
    }
}
