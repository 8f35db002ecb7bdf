/*
 * An empty navigation-bar type with only a parameterless constructor.
 */
namespace UIKit
{
    public class UINavigationBar
    {
        public UINavigationBar()
            : base()
        {
        }
    }
}
