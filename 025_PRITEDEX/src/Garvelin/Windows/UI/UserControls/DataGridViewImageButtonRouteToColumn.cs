/*
 * Supplies a grid column whose cells are copied from a route-to image button template cell.
 */
using System.Windows.Forms;

namespace Garvelin.Windows.UI.UserControls
{
    public class DataGridViewImageButtonRouteToColumn : DataGridViewButtonColumn
    {
        public DataGridViewImageButtonRouteToColumn()
            : base()
        {
            this.CellTemplate = new DataGridViewRouteToButton();
            this.Width = 22;
            // Keeps users from dragging the column away from its 22-pixel width.
            this.Resizable = DataGridViewTriState.False;
        }
    }
}
