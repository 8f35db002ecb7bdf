using System.Windows.Forms;
using PRITEDEX.Freedom.Service;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// The list view of the program's lists; its column headers are vocabulary keys, looked up when
    /// the list is created.
    /// </summary>
    public class GarvelinListView : ListView
    {
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            if (!DesignMode)
            {
                foreach (ColumnHeader column in Columns)
                {
                    column.Text = VocabularyService.Instance.GetText(column.Text);
                }
            }
        }
    }
}
