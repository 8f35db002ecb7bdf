using System;
using System.Windows.Forms;
using PRITEDEX.Freedom.Service;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// A button whose text is a vocabulary key, looked up when the button is created (an unknown
    /// key stays as it is).
    /// </summary>
    public class GarvelinButton : Button
    {
        /// <summary>
        /// Set when the text is shown as it is rather than looked up.
        /// </summary>
        public bool SuppressAutomaticVocab { get; set; }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            if (!SuppressAutomaticVocab && !DesignMode)
            {
                Text = VocabularyService.Instance.GetText(Text);
            }
        }
    }
}
