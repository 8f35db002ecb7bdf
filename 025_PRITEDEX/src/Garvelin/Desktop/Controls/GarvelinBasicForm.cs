using System;
using System.Windows.Forms;
using PRITEDEX.Freedom.Service;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// The base of the program's dialogs. Its title is a vocabulary key, looked up when the form
    /// loads (an unknown key stays as it is).
    /// </summary>
    public class GarvelinBasicForm : Form
    {
        protected override void OnLoad(EventArgs e)
        {
            if (!DesignMode)
            {
                Text = VocabularyService.Instance.GetText(Text);
            }

            base.OnLoad(e);
        }
    }
}
