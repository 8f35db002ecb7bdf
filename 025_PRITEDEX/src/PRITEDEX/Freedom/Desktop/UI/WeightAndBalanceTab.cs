using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// The main window's weight and balance page: the sheet of the route plan open in the route
    /// planner.
    /// </summary>
    public class WeightAndBalanceTab : GarvelinTabPage
    {
        public WeightAndBalanceTab()
        {
            SuspendLayout();
            WeightAndBalance = new WeightAndBalanceControl { Dock = DockStyle.Fill };
            Controls.Add(WeightAndBalance);
            Name = "WeightAndBalanceTab";
            ResumeLayout(false);

            // The planner hands the sheet its plan's fuel and fills it.
            RoutePlannerTab.RoutePlannerControl.UpdateLegStats();
        }

        /// <summary>
        /// The sheet of the last page created; null until the main window creates one. The route
        /// planner fills it whenever its plan or fuel changes.
        /// </summary>
        public static WeightAndBalanceControl WeightAndBalance { get; private set; }
    }
}
