/*
 * Names the iOS bar-button style type without declaring any members.
 */
namespace UIKit
{
    public enum UIBarButtonItemStyle
    {
    }
}
