using System.Windows.Forms;
using Garvelin.Desktop.Controls.Html;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// A panel whose block in a printout may have its own width and height (such as "100%").
    /// </summary>
    public class GarvelinPanel : Panel, IHtmlSized
    {
        /// <summary>
        /// The width of the panel's block in a printout; null keeps its width.
        /// </summary>
        public string HtmlWidth { get; set; }

        /// <summary>
        /// The height of the panel's block in a printout; null keeps its height.
        /// </summary>
        public string HtmlHeight { get; set; }
    }
}
