namespace UIKit
{
    /// <summary>
    /// A text entry view; the base of UISearchBar.
    /// </summary>
    public class UITextField
        : UIView
    {
    }
}
