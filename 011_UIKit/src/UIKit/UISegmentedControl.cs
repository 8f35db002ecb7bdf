using CoreGraphics;
using System.Windows.Forms;

namespace UIKit
{
    public class UISegmentedControl
        : UIView
    {
        public bool ApportionsSegmentWidthsByContent { get; set; }

        public UISegmentedControl(CGRect rectangleF)
        {
            this.Frame = rectangleF;
        }

        /// <summary>
        /// Does nothing; segments are not stored.
        /// </summary>
        public void InsertSegment(string p1, int i, bool p2)
        {
        }

        public int SelectedSegment { get; set; }
    }
}
