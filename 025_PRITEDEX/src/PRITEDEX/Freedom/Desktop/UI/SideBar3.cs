/*
 * Builds the map window's sidebar as a vertical flow of collapsible panels, one per feature, and
 * links them to the map engine, settings and shared managers. The constructor creates each panel
 * and wraps it through AddOutlookPanel, so the order of creation is the order on screen. Some
 * panels exist only in the air scope, only for one CubicMode value, or only while ORBAT is
 * enabled. ApplyFilters combines the filters panel's values and the NOTAM settings into the shared
 * NOTAM filters, then redraws the vector image. An hourly timer shifts the saved date range on
 * each new day, and chat and overlay events update the timeline and the overlays tree.
 */
using System.Windows.Forms;

using PRITEDEX.Freedom.Desktop.UI;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Presentation;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;

using Garvelin.Charts.Management;
using Garvelin.Common;
using Garvelin.Components.Common;
using OBBETIX.Standard.RESTServices;
using Garvelin.Core;
using Garvelin.KML;
using Garvelin.RoutePlan;
using Garvelin.Vector;
using Garvelin.Windows.UI;
using Garvelin.Windows.UI.Sidebar;
using Garvelin.Windows.UI.Timeline;
using Garvelin.ThunderCloud.Client.Whiteboard;
using Garvelin.Windows.UI.Weather;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System;
using Garvelin.Components.Common.Extensions;
using PRITEDEX.Freedom.DataAccess.Notams;
using Garvelin.RoutePlan.Search;
using Control = System.Windows.Forms.Control;

namespace PRITEDEX.Freedom.Desktop.UI
{
    using Garvelin.Windows.UI.PointsOfInterest;

    public class SideBar3 : UserControl
    {        
        private readonly VocabularyService _vocab;
        private readonly UnitSettings _unitSettings;

        private readonly Map _map;
        private readonly MapTab _mapTab;

        /// <summary>
        /// Stays false until the constructor has built every panel. ApplyFilters does nothing
        /// before then, so events raised while panels are being created never read half-built
        /// state.
        /// </summary>
        private bool _isLoaded;

        private RouteSidebarPanel _routePanel;
        private FlightLogsSidebarPanel _flightLogsPanel;        
        private OrbatSidebarPanel _orbatSidebarPanel;
        private OverlaysSidebarPanel2 _overlaysSidebarPanel2;
        private UserFiltersSidebarPanel _userFiltersSidebarPanel;
        private ConnectedUsersTreeControl _connectedUsersTreeControl;
        private SearchSidebarPanel _searchPanel;
        private FiltersSidebarPanel _filtersPanel;

        /// <summary>
        /// Null outside the air scope; every use checks for null first.
        /// </summary>
        private NotamsSidebarPanel _notamsPanel;
        private GeofenceSidebarPanel _geofencePanel;
        private RadiusOfActionSidebarPanel _radiusOfActionPanel;
        private AssetsSidebarPanel _assetsPanel;


        private TimelineControl _timelineControl;        
        /// <summary>
        /// Wrapper panel of the timeline control, kept here so SetSidebarVisibiliity can show or
        /// hide it.
        /// </summary>
        private OutlookPanel _timelineOutlookPanel;        
        private VehicleManager _vehicleManager;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.FlowLayoutPanel FlowPanel;
        /// <summary>
        /// Hourly timer (3,600,000 ms) that moves the saved filter dates forward when the day
        /// changes.
        /// </summary>
        private System.Windows.Forms.Timer filterUpdateTimer;

        public NotamsSidebarPanel NotamsPanel { get { return _notamsPanel; } }

        /// <summary>
        /// Order matters here. Panels appear top to bottom in the order they are added. The filters
        /// are reloaded, visibility is applied and _isLoaded is set only after all panels exist,
        /// and the final ApplyFilters call then pushes the initial values.
        /// </summary>
        public SideBar3(MapTab mapTab, FlightLogPresenter flightLogPresenter, VehicleManager vehicleManager)
        {
            InitializeComponent();

            _unitSettings = UnitSettings.Current;

            _mapTab = mapTab;
            _map = _mapTab.Map;
            _vocab = VocabularyService.Instance;
            _vehicleManager = vehicleManager;

            _searchPanel = new SearchSidebarPanel(_mapTab);
            _searchPanel.OutlookPanel = AddOutlookPanel(_searchPanel, "Search");

            // The search box needs the point-of-interest manager, which is fetched from the map
            // engine only once the engine's setup is complete.
            _map.MapEngine.SetupComplete += (s, e) => {
                _searchPanel.SearchBox.Setup(SearchableItem.All & ~(SearchableItem.Scheme | SearchableItem.Procedures), // We don't need waypoint search results for Scheme or Procedures
                                             _map.MapEngine.GetMapExtension<PointOfInterestMapExtension>().PointOfInterestManager);
            };

            _filtersPanel = new FiltersSidebarPanel(_map);
            _filtersPanel.OutlookPanel = AddOutlookPanel(_filtersPanel, "Filters");
            _filtersPanel.SideBarFilters.WindAltitudeChanged += _filtersPanel_WindAltitudeChanged;
            // The filters panel calls back into this sidebar to apply its values.
            _filtersPanel.SideBarFilters.ApplyFilters = ApplyFilters;

            if (SettingsManager.AppScope == AppScope.Air)
            {
                _notamsPanel = new NotamsSidebarPanel(_map);
                _notamsPanel.OutlookPanel = AddOutlookPanel(_notamsPanel, "Notams");
                _notamsPanel.SettingsChanged += _notamsPanel_SettingsChanged;
                // Loads the panel from the shared filters before ApplyFilters writes the panel's
                // values back into them.
                _notamsPanel.SetNotamFilters(NotamHolder.Default.Filters);
            }

            // Exactly one users panel exists, chosen by CubicMode; SetSidebarVisibiliity makes the
            // same choice.
            if (SettingsManager.CubicMode)
            {
                _userFiltersSidebarPanel = new UserFiltersSidebarPanel(_map.MapEngine);
                _userFiltersSidebarPanel.OutlookPanel = AddOutlookPanel(_userFiltersSidebarPanel, "ADSA Users");
            }
            else
            {
                _connectedUsersTreeControl = new ConnectedUsersTreeControl(_map.MapEngine);
                _connectedUsersTreeControl.OutlookPanel = AddOutlookPanel(_connectedUsersTreeControl, "Connected Users");
            }

            IOperationAssetsModel model = new OperationAssetsModel(TalnotixContextExtensions.GetSettingsManager(UIContext.Actx),
                    TalnotixContextExtensions.GetAssetManager(UIContext.Actx),
                    TalnotixContextExtensions.GetLogManager(UIContext.Actx));
            _assetsPanel = new AssetsSidebarPanel(model);
            _assetsPanel.OutlookPanel = AddOutlookPanel(_assetsPanel, "Assets");

            _timelineControl = new TimelineControl();
            _timelineOutlookPanel = AddOutlookPanel(_timelineControl, "Timeline");
            // Chat reaches the timeline only when a whiteboard client exists. Public and private
            // texts differ only in the private flag.
            if (WhiteboardClient.Instance != null)
            {
                WhiteboardClient.Instance.TextReceived += (s, e) => AddTimelineMessage(TimelineMessage(e.Value.PacketId, e.Value.UserId, e.Value.Text, false));
                WhiteboardClient.Instance.PrivateTextReceived += (s, e) => AddTimelineMessage(TimelineMessage(e.Value.PacketId, e.Value.UserId, e.Value.Text, true));
            }

            _overlaysSidebarPanel2 = new OverlaysSidebarPanel2(_map.MapEngine);
            _overlaysSidebarPanel2.OutlookPanel = AddOutlookPanel(_overlaysSidebarPanel2, "Custom Overlays");
            KmlManager.KmlWasRefreshed += KmlManager_KmlWasRefreshed;

            // The ORBAT panel is always created, but it is wrapped and added only while ORBAT is
            // enabled; otherwise its OutlookPanel is not assigned here.
            _orbatSidebarPanel = new OrbatSidebarPanel(_map.MapEngine, OrbatManager.Instance.Orbat);
            if (OrbatManager.Instance.Enabled)
                _orbatSidebarPanel.OutlookPanel = AddOutlookPanel(_orbatSidebarPanel, _vocab.GetText("SideBar._orbatSidebarPanel.OutlookPanel"));

            _geofencePanel = new GeofenceSidebarPanel(_map);
            _geofencePanel.OutlookPanel = AddOutlookPanel(_geofencePanel, "Geofences");

            _radiusOfActionPanel = new RadiusOfActionSidebarPanel(_map, vehicleManager);
            _radiusOfActionPanel.OutlookPanel = AddOutlookPanel(_radiusOfActionPanel, _vocab.GetText("SideBar._radiusOfActionPanel"));

            _routePanel = new RouteSidebarPanel(_map);
            _routePanel.OutlookPanel = AddOutlookPanel(_routePanel, _vocab.GetText("SideBar._routePanel"));

            _flightLogsPanel = new FlightLogsSidebarPanel(_map, flightLogPresenter);
            // The same panel is titled as flight logs in the air scope and as track logs
            // otherwise.
            _flightLogsPanel.OutlookPanel = AddOutlookPanel(_flightLogsPanel, _vocab.GetText(SettingsManager.AppScope == AppScope.Air ? "SideBar._flightLogsPanel" : "SideBar._trackLogsPanel"));

            _filtersPanel.Reload();
            SetSidebarVisibiliity();
            _isLoaded = true;
            filterUpdateTimer.Start();

            ApplyFilters();
        }

        /// <summary>
        /// The wind altitude from the filters panel is taken as feet. When the weather extension is
        /// absent, nothing changes and the filters are not reapplied.
        /// </summary>
        private void _filtersPanel_WindAltitudeChanged(object sender, EventArgs e)
        {
            WeatherMapExtension ext = _map.MapEngine.GetMapExtension<WeatherMapExtension>();
            if (ext != null)
            {
                ext.WindRenderer.WindAltitude = new Garvelin.Components.Common.Distance((float)_filtersPanel.SideBarFilters.WindAltitude, DistanceUnit.Feet);
                ApplyFilters();
            }
        }

        public void SettingsChanged()
        {
            if (_notamsPanel != null)
                _notamsPanel.UpdateFromSettings();
        }

        /// <summary>
        /// Shows or hides each wrapper panel according to the on/off tabs in the sidebar settings.
        /// The radius-of-action tab also requires ground mode to be off. The null and mode checks
        /// mirror the constructor's optional panels.
        /// </summary>
        public void SetSidebarVisibiliity()
        {
            
            SidebarSettings sideBarSettings = SidebarSettings.Current;

            _searchPanel.OutlookPanel.Visible = sideBarSettings.SearchTab == OnOff.On;
            _filtersPanel.OutlookPanel.Visible = sideBarSettings.FiltersTab == OnOff.On;

            if (_notamsPanel != null)
                _notamsPanel.OutlookPanel.Visible = sideBarSettings.NotamsTab == OnOff.On;

            if (SettingsManager.CubicMode)
            {
                _userFiltersSidebarPanel.OutlookPanel.Visible = sideBarSettings.UsersTab == OnOff.On;
            }
            else
            {
                _connectedUsersTreeControl.OutlookPanel.Visible = sideBarSettings.UsersTab == OnOff.On;
            }
            _overlaysSidebarPanel2.OutlookPanel.Visible = sideBarSettings.OverlaysTab == OnOff.On;
            if (OrbatManager.Instance.Enabled)
                _orbatSidebarPanel.OutlookPanel.Visible = sideBarSettings.OrbatTab == OnOff.On;
            _geofencePanel.OutlookPanel.Visible = sideBarSettings.GeofencesTab == OnOff.On;
            _routePanel.OutlookPanel.Visible = sideBarSettings.RoutesTab == OnOff.On;
            _flightLogsPanel.OutlookPanel.Visible = sideBarSettings.FlightlogTab == OnOff.On;
            _timelineOutlookPanel.Visible = sideBarSettings.TimelineTab == OnOff.On;
            _radiusOfActionPanel.OutlookPanel.Visible = sideBarSettings.RadiusOfActionTab == OnOff.On && ApplicationSettings.Current.GroundMode == OnOff.Off;
            _assetsPanel.OutlookPanel.Visible = sideBarSettings.AssetsTab == OnOff.On;
        }

        private void _notamsPanel_SettingsChanged(object sender, EventArgs e)
        {
            ApplyFilters();
        }

        /// <summary>
        /// Wraps content in a collapsible panel and adds it to the flow. The header text is also
        /// the panel's name and the key for its saved collapsed state, so renaming a header loses
        /// that state. Minimum height is the content's minimum plus the 20-pixel header, but never
        /// below 100: a content minimum of 150 gives 170, and one of 50 gives 100.
        /// </summary>
        private OutlookPanel AddOutlookPanel(Control content, string headerText)
        {
            content.Dock = DockStyle.Fill;

            OutlookPanel outlookPanel = new OutlookPanel()
            {
                Margin = new System.Windows.Forms.Padding(0),
                Size = new System.Drawing.Size(this.Size.Width, content.Size.Height),
                HeaderText = headerText,
                Name = headerText,
                AutoScroll = false,
                HeaderHeight = 20,
                HeaderTopColor = Color.FromArgb(255, 209, 225, 242),
                HeaderBottomColor = Color.FromArgb(255, 145, 177, 223),
                HeaderBorderColor = Color.FromArgb(255, 145, 177, 223),
                HeaderBorderWidth = 1,
                BackColor = Color.FromArgb(255, 234, 234, 239),
                IsCollapsed = SidePanelSettings.Current.GetPanelSetting(headerText),
                FlowLayout = FlowPanel
            };

            OutlookPanel panel = outlookPanel;

            // One pixel narrower than the wrapper, so the content fits inside it.
            content.Width = panel.Width - 1;
            panel.MinimumSize = new System.Drawing.Size(253, Math.Max(100, content.MinimumSize.Height + outlookPanel.HeaderHeight));

            panel.Controls.Add(content);

            // Adding to FlowPanel fixes the panel's place in the sidebar's top-to-bottom order.
            FlowPanel.Controls.Add(panel);

            panel.SetInitialSize();

            return panel;
        }

        /// <summary>
        /// Keeps every wrapper panel as wide as the sidebar, minus 16 pixels while the flow's
        /// vertical scroll bar is visible.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            foreach (Control c in FlowPanel.Controls)
            {
                if (c is OutlookPanel)
                    c.Width = this.Width - (FlowPanel.VerticalScroll.Visible ? 16 : 0);
            }
        }

        internal void ParentBecameVisible(bool visible)
        {
            _filtersPanel.SideBarFilters.ParentBecameVisible(visible);
        }

        /// <summary>
        /// Messages are dropped when there is no timeline control.
        /// </summary>
        public void AddTimelineMessage(Garvelin.Core.TextMessage message)
        {
            if (_timelineControl != null)
            {
                _timelineControl.AddMessage(message, false);
            }
        }

        /// <summary>
        /// A received chat text ("type,username|~|text") as the timeline shows it, at the time of
        /// its packet id (UTC ticks).
        /// </summary>
        private static Garvelin.Core.TextMessage TimelineMessage(long packetId, int userId, string text, bool isPrivate)
        {
            // The shown text is everything after the first comma, so "type,username|~|text" gives
            // "username|~|text". Text with no comma is kept whole, because IndexOf returns -1 and
            // the substring starts at 0. The message type is then read from the full text.
            var message = new Garvelin.Core.TextMessage(packetId, userId, text.Substring(text.IndexOf(',') + 1), new DateTime(packetId, DateTimeKind.Utc)) { Private = isPrivate };
            message.TextMessageType = message.GetMessageType(text);
            return message;
        }

        /// <summary>
        /// Turns each checked drop-down item into its ToString text, in the drop-down's order.
        /// </summary>
        private static IList<string> GetCheckedItems(GarvelinCheckboxDropDown dropDown)
        {
            IList<string> checkedItemNames = new List<string>();
            foreach (object item in dropDown.CheckedItems)
                checkedItemNames.Add(item.ToString());

            return checkedItemNames;
        }
        

        /// <summary>
        /// Does nothing until loading ends, or outside the air scope where there is no NOTAM panel.
        /// Otherwise it copies the NOTAM panel's settings, the date range and the altitude band
        /// into the shared NOTAM filters, then redraws the vector image.
        /// </summary>
        internal void ApplyFilters()
        {
            if (_isLoaded && _notamsPanel!=null)
            {
                Distance lowerAltitude = new Distance((float)_filtersPanel.SideBarFilters.LowerAltitudeRange, _unitSettings.AltitudeUnit);
                // An upper value of 10000 or more, in the user's altitude unit, means no ceiling
                // and becomes 100000 feet. A value of 9500 stays 9500 in that unit.
                Distance upperAltitude = _filtersPanel.SideBarFilters.UpperAltitudeRange < 10000 ? new Distance((float)_filtersPanel.SideBarFilters.UpperAltitudeRange, _unitSettings.AltitudeUnit) : new Distance(100000, DistanceUnit.Feet);
                
                NotamFilters otf = NotamHolder.Default.Filters;
                // Change notifications are held back while the properties below are set, and
                // resume after the last one.
                otf.SuspendChangeNotifications();
                _notamsPanel.GetNotamFilters(otf);
                otf.StartDate = _filtersPanel.SideBarFilters.StartDate;
                otf.EndDate = _filtersPanel.SideBarFilters.EndDate;
                otf.Bottom = lowerAltitude;
                otf.Top = upperAltitude;
                NotamHolder.Default.Filters.ResumeChangeNotifications();
                
                _map.MapEngine.RedrawVectorImage();
            }
        }

        /// <summary>
        /// Reloads the filters panel when a rendering option changes.
        /// </summary>
        private void _mapRenderingPresenter_RenderingOptionChanged(object sender, EventArgs e)
        {
            _filtersPanel.Reload();
        }
        

        /// <summary>
        /// Pushes the current filter values when the pointer leaves the sidebar.
        /// </summary>
        private void SideBar_MouseLeave(object sender, EventArgs e)
        {
            ApplyFilters();
        }

        public void PopulateFlightLogs()
        {
            _flightLogsPanel.PopulateFlightLogs();
        }

        /// <summary>
        /// Compares only the day of the month of the saved start date with today. On a new day, the
        /// start becomes now and the end moves forward by the same whole number of days, so the
        /// range keeps its length. For example, a start saved two days back moves the end two days
        /// later.
        /// </summary>
        private void filterUpdateTimer_Tick(object sender, EventArgs e)
        {
            //update the filters that depend on current time
            if (DateTime.Now.Day != Garvelin.Windows.UI.Properties.Settings.Default.Sidebar_dtStartDate.Day)
            {
                DateTime previousStartDate = Garvelin.Windows.UI.Properties.Settings.Default.Sidebar_dtStartDate;
                Garvelin.Windows.UI.Properties.Settings.Default.Sidebar_dtStartDate = DateTime.Now;
                Garvelin.Windows.UI.Properties.Settings.Default.Sidebar_dtEndDate = Garvelin.Windows.UI.Properties.Settings.Default.Sidebar_dtEndDate.AddDays((DateTime.Now.Date - previousStartDate.Date).Days);

                _filtersPanel.SetFilterDates();
            }
        }

        public void UpdateSubscriptions()
        {
            _overlaysSidebarPanel2.Populate();
        }

        /// <summary>
        /// The overlays were loaded (again, on a worker thread): the overlays tree lists them.
        /// </summary>
        private void KmlManager_KmlWasRefreshed(object sender, EventArgs<string> e)
        {
            // Queues the repopulation onto this control's UI thread without waiting for it.
            BeginInvoke(new Action(UpdateSubscriptions));
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches from the KmlManager event first, so a later refresh does not reach this
            // disposed control.
            KmlManager.KmlWasRefreshed -= KmlManager_KmlWasRefreshed;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.FlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.filterUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // FlowPanel
            // 
            this.FlowPanel.AutoScroll = true;
            this.FlowPanel.AutoSize = true;
            this.FlowPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FlowPanel.Location = new System.Drawing.Point(0, 0);
            this.FlowPanel.Name = "FlowPanel";
            this.FlowPanel.Size = new System.Drawing.Size(350, 373);
            this.FlowPanel.TabIndex = 0;
            // 
            // filterUpdateTimer
            // 
            this.filterUpdateTimer.Interval = 3600000;
            this.filterUpdateTimer.Tick += new System.EventHandler(this.filterUpdateTimer_Tick);
            // 
            // SideBar3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.FlowPanel);
            this.Name = "SideBar3";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 25);
            this.Size = new System.Drawing.Size(350, 398);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
