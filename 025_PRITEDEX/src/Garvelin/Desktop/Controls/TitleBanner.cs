using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Service;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// The banner across the top of a dialog: its title (a vocabulary key) on the theme's gradient.
    /// </summary>
    public class TitleBanner : Control
    {
        private string _titleText = string.Empty;

        public TitleBanner()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public string TitleText
        {
            get { return _titleText; }
            set { _titleText = value ?? string.Empty; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var brush = GarvelinTheme.GetActiveTabBackBrush(ClientSize))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }

            string text = DesignMode ? _titleText : VocabularyService.Instance.GetText(_titleText);
            TextRenderer.DrawText(e.Graphics, text, GarvelinTheme.TabFont, ClientRectangle, GarvelinTheme.ActiveTabText,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);

            base.OnPaint(e);
        }
    }
}
