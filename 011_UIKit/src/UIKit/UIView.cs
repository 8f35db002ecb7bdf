using CoreGraphics;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIKit
{
    /// <summary>
    /// Base of the iOS views, as a Windows Forms UserControl that fills its parent unless told
    /// otherwise.
    /// </summary>
    public class UIView
        : UserControl
    {
        public UIView()
            : base()
        {
            Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Raised by FireEvent for UIControlEvent.TouchUpInside, for example when a UISwitch is
        /// clicked.
        /// </summary>
        public event EventHandler TouchUpInside;

        /// <summary>
        /// The view's bounds in its parent; views that wrap an inner control map it to that
        /// control instead.
        /// </summary>
        public virtual CGRect Frame
        {
            get => (CGRect)Bounds;
            set => Bounds = RectangleFromCGRect(value);
        }

        /// <summary>
        /// Rounds each edge to the nearest whole pixel, for example 10.6 gives 11.
        /// </summary>
        public static Rectangle RectangleFromCGRect(CGRect rect)
        {
            return Rectangle.Round(rect);
        }

        protected void FireEvent(UIControlEvent controlEvent)
        {
            if (controlEvent == UIControlEvent.TouchUpInside)
                TouchUpInside?.Invoke(this, EventArgs.Empty);
        }
    }
}
