// Stand-in for the WebView2 package (its browser runtime does not run under Mono): the control's
// creation properties, which the login window leaves unset.
namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties
    {
    }
}
