using System;
using System.Windows.Forms;
using PRITEDEX.Freedom.Desktop.UI.ScratchCards;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;
using Garvelin.Desktop.Controls;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// <para>Represents the Scratch Card Activation Form.</para>
    /// </summary>
    public partial class ScratchCardActivationForm : GarvelinTitledForm
    {
        #region Constructors

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="ScratchCardActivationForm"/> class.</para>
        /// </summary>
        public ScratchCardActivationForm()
        {
            InitializeComponent();

            _lblInfo.Text = PRITEDEX.Freedom.Service.VocabularyService.Instance.GetText("ScratchCardActivation._lblInfo");
            // Activate stays disabled until the formatter sees a full 17-character code.
            _btnActivate.Enabled = false;
        }

        #endregion

        #region Private Methods

        private void ActivateScratchCard()
        {
            string email = DesktopSettings.Current.EmailAddress;

            try
            {
                string voucherCode = _txtVoucherCode.Text.Trim();
                ScratchCardHelper scratchCards = new ScratchCardHelper();
                // The form closes only on success. On false it stays open and nothing is shown
                // here.
                if (scratchCards.ActivateVoucher(voucherCode, email))
                {
                    Close();
                }
            }
            catch (Exception)
            {
                // Only the helper and the activation call are inside the try. The email is read
                // before it.
                GarvelinMessageBox.Show(
                    "ScratchCardActivation.ErrorAttemptingActivation",
                    System.Windows.Forms.MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// <para>Formats the passed-in text to conform to the standard serial number format: XXXXX-XXXXX-XXXXX.</para>
        /// </summary>
        /// <param name="voucherNo">The text to format.</param>
        private void ValidateVoucherNo(string voucherNo)
        {
            int expectedLength = 17;
            // The caller passes trimmed text, which can be shorter than the caret position in the
            // box, so the prefix length is clamped.
            var textToIndex = voucherNo.Substring(0, Math.Min(_txtVoucherCode.SelectionStart, voucherNo.Length));

            // Remove any dashes
            int dashIndex = textToIndex.IndexOf('-');

            while (dashIndex != -1)
            {
                textToIndex = textToIndex.Remove(dashIndex, 1);
                dashIndex = textToIndex.IndexOf('-');
            }

            // The caret is counted in characters without dashes, so it can be moved past the
            // dashes inserted below.
            int cursorPos = textToIndex.Length;

            // Remove dashes again in case text was pasted
            string text = _txtVoucherCode.Text.ToUpper();
            dashIndex = text.IndexOf('-');

            while (dashIndex != -1)
            {
                text = text.Remove(dashIndex, 1);
                dashIndex = text.IndexOf('-');
            }

            // Insert the dashes
            for (int i = 5; i < text.Length && i < expectedLength; i += 6)
            {
                // Dashes go in at 5 and 11, giving three groups of five: "ABCDEFGHIJ" becomes
                // "ABCDE-FGHIJ", and 15 characters become 17.
                text = text.Insert(i, "-");

                // A caret at or after a new dash moves right by one. A caret at 5 lands at 6, just
                // after the first dash.
                if (cursorPos >= i)
                {
                    cursorPos++;
                }
            }

            // Set text and move cursor
            _txtVoucherCode.Text = text;
            // Assigning a different Text raises TextChanged again, so this method runs once more
            // on the already formatted text.
            _txtVoucherCode.SelectionStart = cursorPos;

            // Only the length is checked: 15 characters plus two dashes.
            if (text.Length == expectedLength)
            {
                _txtVoucherCode.BackColor = System.Drawing.Color.White;
                _btnActivate.Enabled = true;
                _btnActivate.Focus();
            }
            else
            {
                _txtVoucherCode.BackColor = System.Drawing.Color.Salmon;
                _btnActivate.Enabled = false;
            }
        }

        /// <summary>
        /// <para>Determines whether the specified Scratch Card Activation Voucher Code is valid.</para>
        /// </summary>
        /// <param name="voucherCode">The voucher code.</param>
        /// <returns>
        /// <para>Returns <c>true</c> if <paramref name="voucherCode"/> is valid.</para>
        /// <para>Otherwise, returns <c>false</c>.</para>
        /// </returns>
        private bool IsCardValid(string voucherCode)
        {
            return true;
        }

        #endregion

        #region Event Handlers

        private void _txtVoucherCode_TextChanged(object sender, EventArgs e)
        {
            ValidateVoucherNo(_txtVoucherCode.Text.Trim());
        }

        private void ScratchCardActivationForm_Activated(object sender, EventArgs e)
        {
            // This runs each time the form regains focus, taking focus back from the Activate
            // button.
            _txtVoucherCode.Focus();
        }

        private void _btnActivate_Click(object sender, EventArgs e)
        {
            ActivateScratchCard();
        }

        private void _btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion
    }
}
