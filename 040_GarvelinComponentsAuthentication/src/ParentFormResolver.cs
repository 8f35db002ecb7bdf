using System.Windows.Forms;
using PRITEDEX.Freedom.Desktop.UI;

namespace Garvelin.Components.Authentication.Windows
{
    /// <summary>
    /// The form that is active when sign-in starts, or the main window when none of the program's
    /// forms is active. Read each time, so it can be resolved before any window exists.
    /// </summary>
    public class ParentFormResolver : IWindowsCurrentTopForm
    {
        public Form Form => Form.ActiveForm ?? GarvelinMainForm.Instance;
    }
}
