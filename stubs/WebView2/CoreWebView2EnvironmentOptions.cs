// Stand-in for the WebView2 package (its browser runtime does not run under Mono): the environment's
// options, which the login window leaves unset.
namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2EnvironmentOptions
    {
    }
}
