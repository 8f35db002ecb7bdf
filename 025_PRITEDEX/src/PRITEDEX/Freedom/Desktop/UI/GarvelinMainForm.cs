using System.Drawing;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// The program's main window. Its Name is the vocabulary prefix of the texts it shows.
    /// </summary>
    public class GarvelinMainForm : Form
    {
        public GarvelinMainForm()
        {
            Instance = this;

            Name = "GarvelinMainForm";
            Text = "Garvelin";
            ClientSize = new Size(1280, 800);
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// The main window once it is created.
        /// </summary>
        public static GarvelinMainForm Instance { get; private set; }
    }
}
