using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
    /// <summary>
    /// A check box whose text is a vocabulary key, looked up when it is created (an unknown key
    /// stays as it is).
    /// </summary>
    public class GarvelinCheckBox : CheckBox
    {
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            if (!DesignMode)
            {
                Text = PRITEDEX.Freedom.Service.VocabularyService.Instance.GetText(Text);
            }
        }
    }
}
