/*
 * Fills a drop-down with the language names from the vocabulary service and preselects the one
 * whose code matches the current culture's LCID, falling back to "English". On Save, the chosen
 * name's code is stored in the desktop settings, the settings are saved and the form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// <para>Represents the form used for the Language Selection.</para>
    /// </summary>
    public partial class LanguageSelectionForm : Form
    {
        #region Private Fields

        /// <summary>
        /// Maps each display name in the combo box to its language code; both the constructor and
        /// the save handler read it.
        /// </summary>
        private readonly IDictionary<string, PRITEDEX.Freedom.Domain.LanguageCode> _languageCodes;

        #endregion

        #region Constructors

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="LanguageSelectionForm"/> class.</para>
        /// </summary>
        public LanguageSelectionForm()
        {
            InitializeComponent();

            _languageCodes = PRITEDEX.Freedom.Service.VocabularyService.GetAvailableLanguageCodes();
            foreach (string language in _languageCodes.Keys)
            {
                _cmbLanguages.Items.Add(language);
            }

            // The LCID is cast so it can be compared with the dictionary values.
            var currentLanguage = (PRITEDEX.Freedom.Domain.LanguageCode)System.Globalization.CultureInfo.CurrentCulture.CompareInfo.LCID;

            if (_languageCodes.Values.Contains(currentLanguage))
            {
                foreach (string language in _languageCodes.Keys)
                {
                    if (_languageCodes[language] == currentLanguage)
                    {
                        _cmbLanguages.Text = language;
                        break;
                    }
                }
            }
            else
            {
                _cmbLanguages.Text = "English";
            }
        }

        #endregion

        private void _btnSave_Click(object sender, EventArgs e)
        {
            // An unmatched name saves nothing, and the form stays open because it has no control
            // box.
            if (!_languageCodes.ContainsKey(_cmbLanguages.Text))
            {
                return;
            }

            PRITEDEX.Freedom.Settings.DesktopSettings.Current.Language = _languageCodes[_cmbLanguages.Text];
            PRITEDEX.Freedom.Settings.DesktopSettings.Current.Save();
            this.Close();
        }
    }
}
