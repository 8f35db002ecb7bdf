namespace UIKit
{
    /// <summary>
    /// Owns one view and the title a navigation controller shows for it.
    /// </summary>
    public class UIViewController
    {
        public UIViewController()
        {
            View = new UIView();
        }

        public UIView View { get; private set; }

        public string Title { get; set; }

        /// <summary>
        /// Set by the navigation controller that the controller is pushed on.
        /// </summary>
        public UINavigationController NavigationController { get; set; }
    }
}
