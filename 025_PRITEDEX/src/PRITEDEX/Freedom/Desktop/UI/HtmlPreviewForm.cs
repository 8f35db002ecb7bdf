using System.Drawing;
using System.Windows.Forms;
using Garvelin.Desktop.Controls;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// Shows a generated HTML page (a briefing or a printout) in a browser window, from which it
    /// can be printed.
    /// </summary>
    public class HtmlPreviewForm : GarvelinBasicForm
    {
        private readonly WebBrowser _webBrowser;

        public HtmlPreviewForm(string html)
        {
            _webBrowser = new WebBrowser
            {
                Dock = DockStyle.Fill,
                Name = "_webBrowser",
                DocumentText = html
            };

            Controls.Add(_webBrowser);
            ClientSize = new Size(800, 900);
            Name = "HtmlPreviewForm";
            Text = "HtmlPreviewForm";
        }
    }
}
