/*
 * Wind velocity text box that opens an editor form when it gains focus or is clicked, and keeps
 * the box and form in step. Values chosen in the form are written into the text, and typed text is
 * pushed back to the form only while the box has focus. A single field tracks the open form and is
 * cleared when that form closes. Leaving the box closes the form and rewrites the text in the wind
 * velocity's own format.
 */
using System.Windows.Forms;
using PRITEDEX.Freedom.Domain;
using Garvelin.Desktop.Controls;
using Garvelin.Desktop.Controls.Html;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class WindVelocityTextBox : GarvelinTextBox
    {
        #region public methods

        public WindVelocityTextBox()
        {
            // Inside the brackets '|' is a literal, so digits, '/' and '|' are the admitted
            // characters.
            AllowedCharactersRegex = @"[\d|/]";
        }
        #endregion

        #region protected methods

        protected override void OnEnter(System.EventArgs e)
        {
            base.OnEnter(e);
            ShowWindForm();
        }

        /// <summary>
        /// Detaching both handlers and clearing the field lets ShowWindForm build a new form next
        /// time.
        /// </summary>
        private void _windVelocityEditorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _windVelocityEditorForm.WindVelocityChanged -=
                new System.EventHandler<WindVelocityEditorControl.WindVelocityEventArgs>(
                    _windVelocityEditorForm_WindVelocityChanged);
            _windVelocityEditorForm.FormClosing -= new FormClosingEventHandler(_windVelocityEditorForm_FormClosing);
            _windVelocityEditorForm = null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            ShowWindForm();

        }

        private void ShowWindForm()
        {
            if (_windVelocityEditorForm != null)
            {
                _windVelocityEditorForm.Close();
            }
            // Not an else: Close raises FormClosing, whose handler nulls the field, so a fresh
            // form replaces the old one.
            if (_windVelocityEditorForm == null)
            {
                _windVelocityEditorForm = WindVelocityEditorForm.ForTextBox(this);
                _windVelocityEditorForm.WindVelocityChanged +=
                    new System.EventHandler<WindVelocityEditorControl.WindVelocityEventArgs>(
                        _windVelocityEditorForm_WindVelocityChanged);
                _windVelocityEditorForm.FormClosing += new FormClosingEventHandler(_windVelocityEditorForm_FormClosing);
                _windVelocityEditorForm.Show();
            }
        }

        protected override void OnLeave(System.EventArgs e)
        {
            base.OnLeave(e);
            if (_windVelocityEditorForm != null)
            {
                _windVelocityEditorForm.Close();
            }
            // Round-trips the text through WindVelocity parsing and formatting.
            Text = WindVelocity.ToString();
        }

        void _windVelocityEditorForm_WindVelocityChanged(object sender, WindVelocityEditorControl.WindVelocityEventArgs e)
        {
            Text = e.WindVelocity.ToString();
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            // The focus check keeps text set from code, as on leaving, from being pushed into the
            // form.
            if (_windVelocityEditorForm != null && Focused)
            {
                // Detached during the assignment so a change raised by the form doesn't write back
                // into Text.
                _windVelocityEditorForm.WindVelocityChanged -= new System.EventHandler<WindVelocityEditorControl.WindVelocityEventArgs>(_windVelocityEditorForm_WindVelocityChanged);
                _windVelocityEditorForm.WindVelocity = WindVelocity.FromString(Text);
                _windVelocityEditorForm.WindVelocityChanged += new System.EventHandler<WindVelocityEditorControl.WindVelocityEventArgs>(_windVelocityEditorForm_WindVelocityChanged);
            }
        }

        #endregion

        #region

        public WindVelocity WindVelocity
        {
            get
            {
                return WindVelocity.FromString(Text);
            }
            set
            {
                Text = value.ToString();
            }
        }

        public override string ToHtml(HtmlConvertor convertor)
        {
            // A calm wind clears the control's own Text, not just the exported HTML.
            if (WindVelocity.IsCalm)
            {
                Text = "";
            }

            return base.ToHtml(convertor);
        }

        #endregion

        #region fields

        private WindVelocityEditorForm _windVelocityEditorForm;

        #endregion
    }
}
