/*
 * A search bar that is a UITextField with no added behaviour.
 */
using System.Windows.Forms;

namespace UIKit
{
    public class UISearchBar
        : UITextField
    {
        public UISearchBar()
        {
        }
    }
}
