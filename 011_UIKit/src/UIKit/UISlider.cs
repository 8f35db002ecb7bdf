/*
 * A view that stores minimum, maximum and current values without clamping them against each other.
 */
using System.Windows.Forms;

namespace UIKit
{
    public class UISlider
        : UIView
    {
        public float MaxValue { get; set; }

        public float MinValue { get; set; }

        public float Value { get; set; }

        public UISlider()
        {
        }
    }
}
