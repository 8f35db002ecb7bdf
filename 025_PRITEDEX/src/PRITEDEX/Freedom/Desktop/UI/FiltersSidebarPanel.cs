using Garvelin.Common;
using Garvelin.Desktop.MapEngine.NewEngine;
using System.Drawing;

namespace PRITEDEX.Freedom.Desktop.UI
{
    using System;
    using System.Windows.Forms;
    using Garvelin.Windows.UI.Sidebar;
    using PRITEDEX.Freedom.Settings;
    using PRITEDEX.Freedom.Domain;

    /// <summary>
    /// panel that shows the filters
    /// </summary>
    public partial class FiltersSidebarPanel : UserControl
    {
        /// <summary>Instance of map to perform layer manipulation</summary>
        private PRITEDEX.Freedom.Desktop.UI.UserControls.Map _map;

        /// <summary>
        /// Gets or sets the OutlookPanel.
        /// </summary>
        /// <value>
        /// The outlook panel.
        /// </value>
        public PRITEDEX.Freedom.Desktop.UI.UserControls.OutlookPanel OutlookPanel { get; set; }

        /// <summary>The sidebar filters control</summary>
        private SideBarFiltersControl _sideBarFilters;

        /// <summary>The SideBar filters control</summary>
        public SideBarFiltersControl SideBarFilters
        {
            get { return this._sideBarFilters; }
        }

        /// <summary>The ground mode filters control instance</summary>
        private GroundModeFiltersControl _groundModeFilters;

        /// <summary>The ground mode filters control</summary>
        public GroundModeFiltersControl GroundModeFilters
        {
            get { return this._groundModeFilters; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FiltersSidebarPanel"/> class.
        /// </summary>
        /// <param name="map">The map.</param>
        public FiltersSidebarPanel(PRITEDEX.Freedom.Desktop.UI.UserControls.Map map)
        {
            this._map = map;
            
            // InitializeComponent creates both filter controls, so Map can only be assigned after
            // it.
            this.InitializeComponent();
            
            this._sideBarFilters.Map = map;
            this._groundModeFilters.Map = map;
            this._groundModeFilters.Visible = false;



            // If the apps is in ground mode, display the ground mode filter control ...
            bool groundMode = ApplicationSettings.Current.GroundMode == OnOff.On;

            // Ground mode is read only here. The height comes from the designer sizes (90 for
            // ground mode, 289 otherwise) before Dock = Fill changes them.
            int height = groundMode ? this._groundModeFilters.Height : this._sideBarFilters.Height;

            // A 50 pixel margin is added, giving 339 in normal mode and 140 in ground mode. The
            // width stays as it is.
            this.MinimumSize = new Size(this.Width, height + 50);
            this.Height = this.MinimumSize.Height;

            // Docking happens after the height is measured, because Fill resizes each child to the
            // panel.
            this._groundModeFilters.Dock = DockStyle.Fill;
            this._groundModeFilters.Visible = groundMode;
            this._sideBarFilters.Dock = DockStyle.Fill;
            this._sideBarFilters.Visible = !groundMode;
        }

        /// <summary>
        /// Reload the tree layers from the filter objects
        /// </summary>
        public void Reload()
        {
            // Both controls are reloaded, including the hidden one.
            this.SideBarFilters.ReloadTreeLayers();
            this.GroundModeFilters.ReloadTreeLayers();
        }

        /// <summary>
        /// Handles the load event
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The event arguments</param>
        private void FiltersSidebarPanel_Load(object sender, EventArgs e)
        {
            OnOff groundMode = ApplicationSettings.Current.GroundMode;
           
        }

        /// <summary>
        /// Update the Filter dates
        /// </summary>
        public void SetFilterDates()
        {
            this._sideBarFilters.SetFilterDates();
        }
    }
}
