/*
 * Holds a navigation item's title, back-button flag and left and right bar-button arrays. The
 * single-item properties sit on top of those arrays.
 */
namespace UIKit
{
    public class UINavigationItem
    {
        public UINavigationItem()
        {
        }

        public UINavigationItem(string title)
            : this()
        {
            Title = title;
        }

        public bool HidesBackButton
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public UIBarButtonItem[] LeftBarButtonItems { get; set; }

        public UIBarButtonItem[] RightBarButtonItems { get; set; }
    
        public UIBarButtonItem LeftBarButtonItem
        {
            get
            {
                // A null array and an empty array both read as no item.
                if (LeftBarButtonItems == null || LeftBarButtonItems.Length == 0)
                    return null;

                return LeftBarButtonItems[0];
            }

            set
            {
                // Replaces the whole array with a one-element array, discarding any other items.
                // Assigning null stores an array holding null, which reads back as null.
                LeftBarButtonItems = new UIBarButtonItem[] { value };
            }
        }

        public UIBarButtonItem RightBarButtonItem
        {
            get
            {
                if (RightBarButtonItems == null || RightBarButtonItems.Length == 0)
                    return null;

                return RightBarButtonItems[0];
            }

            set
            {
                // Follows the same replacement rule as LeftBarButtonItem.
                RightBarButtonItems = new UIBarButtonItem[] { value };
            }
        }

    }
}
