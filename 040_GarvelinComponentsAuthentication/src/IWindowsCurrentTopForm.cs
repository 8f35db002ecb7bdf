/*
 * Exposes the WinForms window that owns the login browser windows.
 */
using System.Windows.Forms;

namespace Garvelin.Components.Authentication.Windows
{
    public interface IWindowsCurrentTopForm
    {
        Form Form { get; }
    }
}
