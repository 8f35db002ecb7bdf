using System;
using System.ComponentModel;

namespace PRITEDEX.Freedom.Service
{
    /// <summary>
    /// A display name given as a vocabulary key: grids and property lists show the key's text in
    /// the current language.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Event)]
    public class VocabularyDisplayNameAttribute : DisplayNameAttribute
    {
        public VocabularyDisplayNameAttribute(String vocabKey)
            : base(vocabKey)
        {
        }

        public override String DisplayName
        {
            get { return VocabularyService.Instance.GetText(DisplayNameValue); }
        }
    }
}
