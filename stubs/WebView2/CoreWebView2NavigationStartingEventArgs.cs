// Stand-in for the WebView2 package (its browser runtime does not run under Mono): the address a
// navigation goes to.
using System;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        public CoreWebView2NavigationStartingEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
    }
}
