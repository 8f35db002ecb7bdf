/*
 * Supplies a grid column whose cells are copied from a show image button template cell.
 */
using System.Windows.Forms;

namespace Garvelin.Windows.UI.UserControls
{
    public class DataGridViewImageButtonShowColumn : DataGridViewButtonColumn
    {
        public DataGridViewImageButtonShowColumn()
            : base()
        {
            this.CellTemplate = new DataGridViewShowButton();
            this.Width = 22;
            // Keeps users from dragging the column away from its 22-pixel width.
            this.Resizable = DataGridViewTriState.False;
        }
    }
}
