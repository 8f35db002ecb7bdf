using System;
using System.Windows.Forms;
using PRITEDEX.Freedom.Service;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// A label whose text is a vocabulary key: when the label is created its text is replaced by
    /// the vocabulary's entry for that key (an unknown key stays as it is).
    /// </summary>
    public class GarvelinLabel : Label
    {
        /// <summary>
        /// Set when the text is shown as it is (units, values) rather than looked up.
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
