/*
 * A view placed by the frame given at construction, which stores the selected segment index and a
 * width-apportioning flag.
 */
using CoreGraphics;
using System.Windows.Forms;

namespace UIKit
{
    public class UISegmentedControl
        : UIView
    {
        public bool ApportionsSegmentWidthsByContent { get; set; }

        public UISegmentedControl(CGRect frame)
        {
            this.Frame = frame;
        }

        public void InsertSegment(string title, int position, bool animated)
        {
        }

        public int SelectedSegment { get; set; }
    }
}
