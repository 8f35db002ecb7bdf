/*
 * A view positioned by the frame given at construction. It stores step, range, current value and
 * wrap settings as plain properties.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace UIKit
{
    public class UIStepper
        : UIView
    {
        public double StepValue { get; set; }

        public double MinimumValue { get; set; }

        public double MaximumValue { get; set; }

        public double Value { get; set; }

        public bool Wraps { get; set; }

        public UIStepper(CoreGraphics.CGRect r)
        {
            this.Frame = r;
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(UISlider));
            SuspendLayout();
            // 
            // UIStepper
            // 
            Name = "UIStepper";
            Size = new System.Drawing.Size(32, 32);
            ResumeLayout(false);
        }
    }
}
