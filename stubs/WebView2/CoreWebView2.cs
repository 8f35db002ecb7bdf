// Stand-in for the WebView2 package (its browser runtime does not run under Mono): the browser
// behind the control.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Microsoft.Web.WebView2.Core
{
    /// <summary>
    /// Navigate, in the background, raises NavigationStarting for the address, fetches it where it
    /// is http(s) and goes on to each redirect's Location the same way; it stops at a page that is
    /// no redirect and at an address of another scheme (such as the client's redirect address),
    /// which it does not fetch.
    /// </summary>
    public class CoreWebView2
    {
        private readonly Action<string> _navigationStarting;

        internal CoreWebView2(Action<string> navigationStarting)
        {
            _navigationStarting = navigationStarting;
        }

        public void Navigate(string uri)
        {
            Task.Run(() => NavigateAsync(uri));
        }

        private async Task NavigateAsync(string uri)
        {
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                while (uri != null)
                {
                    _navigationStarting(uri);
                    if (!uri.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !uri.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }
                    using (var response = await client.GetAsync(uri))
                    {
                        var location = response.Headers.Location;
                        uri = (int)response.StatusCode / 100 != 3 || location == null ? null
                            : location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(uri), location).AbsoluteUri;
                    }
                }
            }
        }
    }
}
