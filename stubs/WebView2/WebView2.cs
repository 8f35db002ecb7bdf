// Stand-in for the WebView2 control of the Microsoft.Web.WebView2 package, whose browser runtime
// does not run under Mono (built in its place where the OS is not Windows).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    /// <summary>
    /// A browser control that shows nothing: its CoreWebView2 goes to each address and raises
    /// NavigationStarting for it, as the login window needs.
    /// </summary>
    public class WebView2 : Control, ISupportInitialize
    {
        public bool AllowExternalDrop { get; set; }

        public CoreWebView2CreationProperties CreationProperties { get; set; }

        public Color DefaultBackgroundColor { get; set; }

        public double ZoomFactor { get; set; }

        public CoreWebView2 CoreWebView2 { get; private set; }

        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;

        /// <summary>
        /// Gives the control its window now, as the browser needs one: the navigations raise
        /// NavigationStarting through it, on the thread that made the control.
        /// </summary>
        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment)
        {
            CreateHandle();
            CoreWebView2 = new CoreWebView2(uri => BeginInvoke((Action)(() => NavigationStarting?.Invoke(this, new CoreWebView2NavigationStartingEventArgs(uri)))));
            return Task.CompletedTask;
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
