/*
 * Names the iOS system bar-button item type without declaring any members.
 */
namespace UIKit
{
    public enum UIBarButtonSystemItem
    {
    }
}
