using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// The floating key to the weather colours that the filters panel shows and hides with the
    /// sidebar.
    /// </summary>
    public class WeatherColourCardForm : Form
    {
    }
}
