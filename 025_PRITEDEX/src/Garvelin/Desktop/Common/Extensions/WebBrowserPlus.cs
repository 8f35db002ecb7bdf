using System.ComponentModel;
using System.Windows.Forms;

namespace Garvelin.Desktop.Common.Extensions
{
    /// <summary>
    /// The web browser control with a page loaded by address, and pop-up windows allowed or
    /// refused.
    /// </summary>
    public class WebBrowserPlus : WebBrowser
    {
        /// <summary>
        /// Whether a page may open a new window; when false such a request is cancelled.
        /// </summary>
        public bool AllowNewWindows { get; set; }

        public void LoadUrl(string url)
        {
            Navigate(url);
        }

        protected override void OnNewWindow(CancelEventArgs e)
        {
            if (!AllowNewWindows)
                e.Cancel = true;

            base.OnNewWindow(e);
        }
    }
}
