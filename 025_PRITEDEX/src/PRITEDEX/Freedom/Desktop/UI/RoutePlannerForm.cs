/*
 * Top-level window holding a route planner control that fills its client area.
 */
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public partial class RoutePlannerForm : Form
    {
        public RoutePlannerForm()
        {
            InitializeComponent();
        }
    }
}
