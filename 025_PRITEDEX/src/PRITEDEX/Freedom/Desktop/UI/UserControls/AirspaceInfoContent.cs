/*
 * Shows one airspace in four labels laid out by the designer part. Callers fill them through
 * write-only properties that replace each label's text, so nothing can be read back.
 */
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
    public partial class AirspaceInfoContent : UserControl
    {
        public AirspaceInfoContent()
        {
            // The labels only exist after this call, so any property setter used before it would
            // fail.
            InitializeComponent();
        }

        public string AirspaceClass
        {
            set { _lblClass.Text = value; }
        }

        public string AirspaceName
        {
            set { _lblName.Text = value; }
        }

        public string AirspaceICAO
        {
            set { _lblICAO.Text = value; }
        }

        public string AirspaceDescription
        {
            set { _lblDescription.Text = value; }
        }
    }
}
