using System;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Garvelin.Desktop.Controls.Html;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// A text box that can refuse characters outside what it allows, shows an error colour, and
    /// writes itself into a printout.
    /// </summary>
    public class GarvelinTextBox : TextBox, IHtmlConvertible
    {
        /// <summary>
        /// What may be typed: anything, digits, or digits with a sign and a decimal separator.
        /// </summary>
        public enum GarvelinTextBoxAllowedContent
        {
            Any,
            Numeric,
            NumericDecimal
        }

        private static readonly Color ErrorColour = Color.Salmon;
        private bool _hasError;
        private Color _normalBackColour = Color.White;

        public GarvelinTextBox()
        {
            IsHtmlVisible = true;
        }

        #region Properties

        public GarvelinTextBoxAllowedContent AllowedContent { get; set; }

        /// <summary>
        /// A pattern each typed character must match; when set it replaces AllowedContent.
        /// </summary>
        public string AllowedCharactersRegex { get; set; }

        /// <summary>
        /// Whether the box keeps the font it was given rather than its parent's.
        /// </summary>
        public bool FontOverride { get; set; }

        /// <summary>
        /// How the text is smoothed when the box is drawn into an image.
        /// </summary>
        public TextRenderingHint TextRenderingHint { get; set; }

        /// <summary>
        /// Whether the box appears in a printout.
        /// </summary>
        public bool IsHtmlVisible { get; set; }

        /// <summary>
        /// Shows the box in the error colour while its text is not valid.
        /// </summary>
        public bool HasError
        {
            get { return _hasError; }
            set
            {
                if (value == _hasError)
                    return;

                if (value)
                    _normalBackColour = BackColor;

                _hasError = value;
                BackColor = value ? ErrorColour : _normalBackColour;
            }
        }

        #endregion

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !IsAllowed(e.KeyChar))
            {
                e.Handled = true;
            }

            base.OnKeyPress(e);
        }

        private bool IsAllowed(char c)
        {
            if (AllowedCharactersRegex != null)
                return Regex.IsMatch(c.ToString(), AllowedCharactersRegex);

            switch (AllowedContent)
            {
                case GarvelinTextBoxAllowedContent.Numeric:
                    return char.IsDigit(c);
                case GarvelinTextBoxAllowedContent.NumericDecimal:
                    return char.IsDigit(c) || c == '-' ||
                           c.ToString() == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                default:
                    return true;
            }
        }

        public virtual string ToHtml(HtmlConvertor convertor)
        {
            if (!IsHtmlVisible)
                return string.Empty;

            return string.Format("<label style=\"position:absolute; top:{0}px; left:{1}px; width:{2}px; height:{3}px; padding: 0px 2px;\">{4}</label>",
                Top, Left, Width, Height, convertor.HtmlEncode(Text));
        }
    }
}
