/*
 * Control events; UIView.FireEvent raises TouchUpInside for its one member.
 */
namespace UIKit
{
    public enum UIControlEvent
    {
        TouchUpInside
    }
}
