using System.Windows.Forms;

namespace Garvelin.Windows.UI.Garvelin_Controls
{
    /// <summary>
    /// A scrolling list of controls stacked top to bottom; callers add their rows to FlowLayout.
    /// </summary>
    public class ListControl : UserControl
    {
        public ListControl()
        {
            FlowLayout = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true
            };
            Controls.Add(FlowLayout);
        }

        public FlowLayoutPanel FlowLayout { get; private set; }
    }
}
