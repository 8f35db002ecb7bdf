/*
 * A light-grey bar user control that exposes its centred title text and its left and right docked
 * panels, so an owner can fill those panels with buttons.
 */
using System.Drawing;
using System.Windows.Forms;

namespace UIKit
{
    public partial class NavigationControllerNavigationBar
        : UserControl
    {
        public NavigationControllerNavigationBar()
            : base()
        {
            InitializeComponent();
            BackColor = Color.LightGray;
        }

        public string Title
        {
            get => _titleLabel.Text;
            set => _titleLabel.Text = value;
        }

        public Panel LeftPanel
        {
            get => _leftPanel;
        }

        public Panel RightPanel
        {
            get => _rightPanel;
        }
    }
}
