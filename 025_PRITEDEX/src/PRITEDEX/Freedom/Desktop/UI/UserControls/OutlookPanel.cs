using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;

namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
    /// <summary>
    /// A collapsible sidebar section: a gradient header strip with the section's title over its
    /// content. Clicking the header collapses the section to the header alone or expands it
    /// again; the choice is kept in the side panel settings under the section's name.
    /// </summary>
    public class OutlookPanel : Panel
    {
        private bool _isCollapsed;
        private int _headerHeight = 20;
        private Size _minimumSize;

        /// <summary>
        /// Raised when the section is expanded (true) or collapsed (false).
        /// </summary>
        public event EventHandler<EventArgs<bool>> Expanded;

        public OutlookPanel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Padding = new Padding(0, _headerHeight, 0, 0);
        }

        public string HeaderText { get; set; }

        public int HeaderHeight
        {
            get { return _headerHeight; }
            set
            {
                _headerHeight = value;
                Padding = new Padding(0, value, 0, 0);
            }
        }

        public Color HeaderTopColor { get; set; } = Color.White;

        public Color HeaderBottomColor { get; set; } = Color.LightSteelBlue;

        public Color HeaderBorderColor { get; set; } = Color.SteelBlue;

        public int HeaderBorderWidth { get; set; } = 1;

        /// <summary>
        /// The flow panel that stacks the sections; it lays them out again when one changes size.
        /// </summary>
        public FlowLayoutPanel FlowLayout { get; set; }

        /// <summary>
        /// The smallest size of the expanded section; a collapsed section is as high as its header.
        /// </summary>
        public new Size MinimumSize
        {
            get { return _minimumSize; }
            set
            {
                _minimumSize = value;
                base.MinimumSize = _isCollapsed ? new Size(value.Width, _headerHeight) : value;
            }
        }

        public bool IsCollapsed
        {
            get { return _isCollapsed; }
            set
            {
                if (_isCollapsed == value)
                {
                    return;
                }

                _isCollapsed = value;
                SetInitialSize();
                Expanded?.Invoke(this, new EventArgs<bool>(!value));
            }
        }

        /// <summary>
        /// Sizes the section for its state: the header alone when collapsed, else its minimum
        /// height, with the content shown only when expanded.
        /// </summary>
        public void SetInitialSize()
        {
            MinimumSize = _minimumSize;
            foreach (Control child in Controls)
            {
                child.Visible = !_isCollapsed;
            }

            Height = _isCollapsed ? _headerHeight : Math.Max(_minimumSize.Height, _headerHeight);
            FlowLayout?.PerformLayout();
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button == MouseButtons.Left && e.Y < _headerHeight)
            {
                IsCollapsed = !IsCollapsed;
                SidePanelSettings.Current.SetPanelSetting(Name, IsCollapsed);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var header = new Rectangle(0, 0, Width, _headerHeight);
            if (header.Width <= 0 || header.Height <= 0)
            {
                return;
            }

            using (var brush = new LinearGradientBrush(header, HeaderTopColor, HeaderBottomColor, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, header);
            }

            if (HeaderBorderWidth > 0)
            {
                using (var pen = new Pen(HeaderBorderColor, HeaderBorderWidth))
                {
                    e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, _headerHeight - 1);
                }
            }

            string text = (_isCollapsed ? "+ " : "- ") + HeaderText;
            TextRenderer.DrawText(e.Graphics, text, Font, new Rectangle(4, 0, Width - 8, _headerHeight), ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }
    }
}
