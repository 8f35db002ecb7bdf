using System.Windows.Forms;
using PRITEDEX.Freedom.Service;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// The grid of the program's lists; its column headers are vocabulary keys, looked up when the
    /// grid is created.
    /// </summary>
    public class GarvelinDataGridView : DataGridView
    {
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            if (!DesignMode)
            {
                foreach (DataGridViewColumn column in Columns)
                {
                    column.HeaderText = VocabularyService.Instance.GetText(column.HeaderText);
                }
            }
        }
    }
}
