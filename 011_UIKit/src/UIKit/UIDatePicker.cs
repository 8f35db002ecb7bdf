/*
 * A date-picker view that only stores a picker mode and an NSDate.
 */
using Foundation;

namespace UIKit
{
    public class UIDatePicker
        : UIView
    {
        public UIDatePicker()
            : base()
        {
        }

        public UIDatePickerMode Mode { get; set; }

        public NSDate Date { get; set; }
    }
}
