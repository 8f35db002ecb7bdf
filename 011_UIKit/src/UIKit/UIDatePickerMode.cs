/*
 * Names the iOS date-picker mode type without declaring any members.
 */
namespace UIKit
{
    public enum UIDatePickerMode
    {
    }
}
