using Garvelin.Components.Authentication.Services;

namespace Garvelin.Components.Authentication.Windows.Services
{
    /// <summary>
    /// Gives MSAL the current top form (an IWin32Window) as the owner of its sign-in window.
    /// </summary>
    public class WindowsWebBrowserParent : IWebBrowserParent
    {
        private readonly IWindowsCurrentTopForm _parentFormResolver;

        public WindowsWebBrowserParent(IWindowsCurrentTopForm parentFormResolver)
        {
            _parentFormResolver = parentFormResolver;
        }

        public object GetParentActivityOrWindowFunction()
        {
            return _parentFormResolver.Form;
        }
    }
}
