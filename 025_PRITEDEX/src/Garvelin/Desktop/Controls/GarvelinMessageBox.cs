using System.Windows.Forms;
using PRITEDEX.Freedom.Service;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// Message boxes whose text is a vocabulary key (an unknown key, such as a plain sentence, is
    /// shown as it is).
    /// </summary>
    public static class GarvelinMessageBox
    {
        /// <summary>
        /// The icon shown beside the text.
        /// </summary>
        public enum GarvelinMessageBoxIcon
        {
            None,
            Error
        }

        public static DialogResult Show(string key)
        {
            return Show(null, key, MessageBoxButtons.OK, GarvelinMessageBoxIcon.None);
        }

        public static DialogResult Show(string key, MessageBoxButtons buttons)
        {
            return Show(null, key, buttons, GarvelinMessageBoxIcon.None);
        }

        public static DialogResult Show(IWin32Window owner, string key, MessageBoxButtons buttons)
        {
            return Show(owner, key, buttons, GarvelinMessageBoxIcon.None);
        }

        public static DialogResult Show(IWin32Window owner, string key, MessageBoxButtons buttons, GarvelinMessageBoxIcon icon)
        {
            string text = VocabularyService.Instance.GetText(key);
            MessageBoxIcon boxIcon = icon == GarvelinMessageBoxIcon.Error ? MessageBoxIcon.Error : MessageBoxIcon.None;

            return owner == null
                ? MessageBox.Show(text, Application.ProductName, buttons, boxIcon)
                : MessageBox.Show(owner, text, Application.ProductName, buttons, boxIcon);
        }
    }
}
