/*
 * A section view with header, footer and content areas built by InitializeComponent. The
 * constructor fills the content area with a table layout, and AddCell places cells into that
 * layout.
 */
using System.Windows.Forms;

namespace UIKit
{
    public partial class SectionControl
        : UserControl
    {
        private readonly TableLayoutPanel _contentTableLayoutPanel;

        public SectionControl()
            : base()
        {
            InitializeComponent();
            _contentTableLayoutPanel = new TableLayoutPanel() { Dock = DockStyle.Fill };
            // InitializeComponent must run first because it is what creates _contentPanel.
            _contentPanel.Controls.Add(_contentTableLayoutPanel);
        }

        public void AddCell(UITableViewCell cell)
        {
            cell.Width = _contentTableLayoutPanel.Width;
            _contentTableLayoutPanel.Controls.Add(cell);
            cell.Dock = DockStyle.Top;
        }

        public UIView HeaderView => _headerView;

        public UIView FooterView => _footerView;
    }
}
