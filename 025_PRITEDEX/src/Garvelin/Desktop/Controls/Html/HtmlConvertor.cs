using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PRITEDEX.Freedom.Service;

namespace Garvelin.Desktop.Controls.Html
{
    /// <summary>
    /// Fills an HTML template for a printout. The template holds placeholders {{key}}; each is
    /// replaced by the HTML added under its key, or by the vocabulary's text for the key when
    /// AddHtmlFromVocabulary was called. Controls are written as positioned HTML elements.
    /// </summary>
    public class HtmlConvertor
    {
        private static readonly Regex Placeholder = new Regex(@"\{\{([^{}]+)\}\}");

        private readonly string _template;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public HtmlConvertor(string template)
        {
            _template = template ?? string.Empty;
        }

        #region Filling the template

        /// <summary>
        /// Puts the given HTML in place of the placeholder {{key}}.
        /// </summary>
        public void AddHtml(string value, string key)
        {
            _values[key] = value ?? string.Empty;
        }

        /// <summary>
        /// Puts the HTML the control writes in place of the placeholder {{key}}.
        /// </summary>
        public void AddHtml(IHtmlConvertible convertible, string key)
        {
            AddHtml(convertible == null ? string.Empty : convertible.ToHtml(this), key);
        }

        /// <summary>
        /// Fills every placeholder that names a vocabulary entry (and was not given a value) with
        /// that entry's text.
        /// </summary>
        public void AddHtmlFromVocabulary()
        {
            var vocab = VocabularyService.Instance;

            foreach (Match match in Placeholder.Matches(_template))
            {
                string key = match.Groups[1].Value;

                if (!_values.ContainsKey(key) && vocab.ContainsKey(key))
                {
                    _values[key] = HtmlEncode(vocab.GetText(key));
                }
            }
        }

        /// <summary>
        /// The template with its placeholders filled; a placeholder with no value is left empty.
        /// </summary>
        public string GenerateHtml()
        {
            return Placeholder.Replace(_template, match =>
            {
                string value;
                return _values.TryGetValue(match.Groups[1].Value, out value) ? value : string.Empty;
            });
        }

        #endregion

        #region Controls

        public string GenerateForControl(Control control)
        {
            var sb = new StringBuilder();
            GenerateForControl(sb, control);
            return sb.ToString();
        }

        /// <summary>
        /// Writes a control: one that converts itself writes its own HTML, a label or a text box
        /// its text at its place, a container a block of its size holding its children.
        /// </summary>
        public void GenerateForControl(StringBuilder sb, Control control)
        {
            if (control == null || !control.Visible && control.IsHandleCreated)
                return;

            var convertible = control as IHtmlConvertible;

            if (convertible != null)
            {
                sb.AppendLine(convertible.ToHtml(this));
            }
            else if (control is Label || control is TextBoxBase)
            {
                sb.AppendFormat("<label style=\"position:absolute; top:{0}px; left:{1}px; width:{2}px; height:{3}px; padding: 0px 2px;\">{4}</label>",
                    control.Top, control.Left, control.Width, control.Height, HtmlEncode(control.Text));
                sb.AppendLine();
            }
            else if (control.Controls.Count > 0)
            {
                string width = null;
                string height = null;
                var panel = control as IHtmlSized;

                if (panel != null)
                {
                    width = panel.HtmlWidth;
                    height = panel.HtmlHeight;
                }

                sb.AppendFormat("<div style=\"position:relative; width:{0}; height:{1};\">",
                    width ?? control.Width + "px", height ?? control.Height + "px");
                sb.AppendLine();
                GenerateForControls(sb, control.Controls);
                sb.AppendLine("</div>");
            }
        }

        public void GenerateForControls(StringBuilder sb, Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                GenerateForControl(sb, control);
            }
        }

        #endregion

        /// <summary>
        /// Text made safe to put in HTML (&amp;, &lt;, &gt; and quotes escaped).
        /// </summary>
        public string HtmlEncode(string text)
        {
            return System.Net.WebUtility.HtmlEncode(text ?? string.Empty);
        }
    }
}
