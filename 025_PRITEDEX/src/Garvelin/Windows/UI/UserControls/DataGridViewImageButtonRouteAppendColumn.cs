/*
 * Supplies a grid column whose cells are copied from a route-append image button template cell.
 */
using System.Windows.Forms;

namespace Garvelin.Windows.UI.UserControls
{
    public class DataGridViewImageButtonRouteAppendColumn : DataGridViewButtonColumn
    {
        public DataGridViewImageButtonRouteAppendColumn()
            : base()
        {
            this.CellTemplate = new DataGridViewRouteAppendButton();
            this.Width = 22;
            // Keeps users from dragging the column away from its 22-pixel width.
            this.Resizable = DataGridViewTriState.False;
        }
    }
}
