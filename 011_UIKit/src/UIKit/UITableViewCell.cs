namespace UIKit
{
    /// <summary>
    /// One row of a SectionControl.
    /// </summary>
    public class UITableViewCell
        : UIView
    {
    }
}
