using Garvelin.Desktop.MapEngine.NewEngine;

namespace PRITEDEX.Freedom.Desktop.UI
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Garvelin.Common;
    using Garvelin.Windows.UI.Sidebar;

    /// <summary>
    /// Sidebar panel to display connected users
    /// </summary>
    public partial class ConnectedUsersSidebarPanel : UserControl
    {
        /// <summary>
        /// The map engine
        /// </summary>
        private readonly MapEngine _mapEngine;

        /// <summary>
        /// The connected users view controller. 
        /// </summary>
        private readonly ConnectedUsersTreeControl _connectedUsersTreeControl;

        /// <summary>
        /// Instance of applicable outlook panel.
        /// </summary>
        private PRITEDEX.Freedom.Desktop.UI.UserControls.OutlookPanel _outlookPanel;

        /// <summary>
        /// Gets or sets the OutlookPanel.
        /// </summary>
        /// <value>
        /// The outlook panel.
        /// </value>
        public PRITEDEX.Freedom.Desktop.UI.UserControls.OutlookPanel OutlookPanel
        {
            get { return this._outlookPanel; }
            set { this.SetOutlookPanel(value); }
        }

        /// <summary>
        /// Initializes a new instance of the ConnectedUsersSidebarPanel class.
        /// </summary>
        /// <param name="mapEngine">The map engine.</param>
        public ConnectedUsersSidebarPanel(MapEngine mapEngine)
        {
            this._mapEngine = mapEngine;
            // The height subscription is made before InitializeComponent, so no HeightChanged from
            // the tree control can be raised before it is attached.
            this._connectedUsersTreeControl = new ConnectedUsersTreeControl(mapEngine);
            this._connectedUsersTreeControl.HeightChanged += _connectedUsersTreeControl_HeightChanged;
            this.InitializeComponent();

            // The tree control is added and docked only after InitializeComponent, so it fills the
            // panel's final client area.
            this.Controls.Add(this._connectedUsersTreeControl);
            this._connectedUsersTreeControl.Dock = DockStyle.Fill;
        }

        private void _connectedUsersTreeControl_HeightChanged(object sender, EventArgs<int> e)
        {
            // The reported height is raised to at least 60 pixels, so a tree reporting 20 still
            // reserves 60 plus the outlook panel header.
            this.RecalcuateOutlookPanelHeight(Math.Max(e.Value, 60));
        }

        /// <summary>
        /// Setter for OutlookPanel property
        /// </summary>
        /// <param name="outlookPanel">Value to set for OutlookPanel property.</param>
        private void SetOutlookPanel(PRITEDEX.Freedom.Desktop.UI.UserControls.OutlookPanel outlookPanel)
        {
            this._outlookPanel = outlookPanel;
            if (this._outlookPanel != null)
            {
                // The tree control's visibility follows the panel's collapsed state at assignment
                // time; after that it follows the Expanded event.
                this._connectedUsersTreeControl.Visible = !outlookPanel.IsCollapsed;
                this._outlookPanel.Expanded += this._outlookPanel_Expanded;
            }
        }

        /// <summary>
        /// Handles showing or hiding the content depending on expanded state
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event arguments</param>
        private void _outlookPanel_Expanded(object sender, Garvelin.Common.EventArgs<bool> e)
        {
            this._connectedUsersTreeControl.Visible = e.Value;
        }

        /// <summary>
        /// Event handler for when the number of connected users changes
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The event arguments</param>
        private void _connectedUsersTreeControl_UserCountChanged(object sender, Garvelin.Common.EventArgs<int> e)
        {
            // Each user is given 26 pixels, with a floor of 150. For example, 4 users gives 104,
            // which becomes 150, and 10 users gives 260.
            this.RecalcuateOutlookPanelHeight(Math.Max(e.Value * 26, 150));
        }

        /// <summary>
        /// Handles the load event
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The event arguments</param>
        private void ConnectedUsersSidebarPanel_Load(object sender, EventArgs e)
        {
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // The tree control's current height is passed as is here, without the 60 pixel floor
            // used for height changes.
            this.RecalcuateOutlookPanelHeight(this._connectedUsersTreeControl.Height);
        }

        /// <summary>
        /// OutlookPanel must be assigned before this runs, because it is dereferenced without a
        /// null check. A collapsed panel keeps its size, and that request is not replayed on
        /// expand.
        /// </summary>
        private void RecalcuateOutlookPanelHeight(int height)
        {
            // Update parent height to fit our requirements
            if (!OutlookPanel.IsCollapsed)
            {
                OutlookPanel.MinimumSize = new Size(OutlookPanel.MinimumSize.Width, height + OutlookPanel.HeaderHeight);
                // Height is set to the new minimum so the panel shrinks as well as grows.
                OutlookPanel.Height = OutlookPanel.MinimumSize.Height;
            }
        }
    }
}
