/*
 * Builds the sidebar panel that filters what the map draws: a date range, a checkbox tree of map
 * layers and a wind-altitude slider. The date pickers are bound to application settings. They and
 * the hidden altitude range bar call the host-supplied ApplyFilters delegate on each change.
 * ReloadTreeLayers rebuilds the tree from VectorManager through a TreeMenuContext, then appends
 * fixed weather, annotation, point-of-interest and map-document nodes. treeViewLayers_AfterCheck
 * turns each user tick into a SettingsManager, DisplaySettings, airspace renderer or saved
 * airspace class update and redraws the map. Map and ApplyFilters are used without null checks, so
 * both must be assigned before any date or check change happens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Core;
using Garvelin.Desktop.Controls;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.Desktop.MapEngine;
using Garvelin.Vector;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Internal;
using PRITEDEX.Freedom.DataAccess.Airspace;
using PRITEDEX.Freedom.Domain;
using Properties = Garvelin.Windows.UI.Properties;
using Procedure = Garvelin.Components.Common.Procedure;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class SideBarFiltersControl : UserControl
    {
        private WeatherColourCardForm _weatherColourCardForm;
        private string _clickedNodeName;
        /// <summary>
        /// One-shot redraw timer: RefreshAfterDelay restarts it, and the tick stops it after a
        /// single redraw five seconds later.
        /// </summary>
        private Timer _rainKmlUpdateTimer;
        private IContainer components;
        private UserControls.TrackBarMaxMinTextbox _altitudeTrackBar;
        private TreeView _treeViewLayers;
        private FlowLayoutPanel flowLayoutPanel1;
        private Panel panel1;
        private DateTimePicker _dtStartDate;
        private GarvelinLabel _lblFromDate;
        private Panel panel2;
        private GarvelinLabel _lblToDate;
        private DateTimePicker _dtEndDate;
        private ImageList _treeImageList;
        private Label lblAlt;
        private TrackBar trkAltitude;
        private Label label1;
        private readonly VocabularyService _vocab = VocabularyService.Instance;

        /// <summary>
        /// Host map whose engine is redrawn after every accepted check change and every timer tick;
        /// it must be set before either happens.
        /// </summary>
        internal UserControls.Map Map { get; set; }
        /// <summary>
        /// Host callback that re-applies the filters; it is invoked directly, so a null value
        /// throws NullReferenceException on the first date, altitude-range or SetFilterDates call.
        /// </summary>
        internal Procedure ApplyFilters { get; set; }

        /// <summary>
        /// Raised after each slider scroll, once WindAltitude already holds the new value in feet.
        /// </summary>
        public event EventHandler WindAltitudeChanged;

        public SideBarFiltersControl()
        {
            InitializeComponent();
            _lblToDate.Text = _vocab.GetText("SideBar._lblToDate");
            // ReloadTreeLayers detaches and reattaches this same handler around its rebuild.
            _treeViewLayers.AfterCheck += treeViewLayers_AfterCheck;
            _rainKmlUpdateTimer = new Timer {Interval = 5000};
            _rainKmlUpdateTimer.Tick += _rainKmlUpdateTimer_Tick;

            // WindAltitude is still 0 here, so the slider starts at 0 and the label reads "0 ft".
            trkAltitude.Value = WindAltitude / 1000;
            lblAlt.Text = $"{trkAltitude.Value * 1000} ft";

            // Stored dates older than a year are reset to a window from now to one day ahead, e.g.
            // a start a year and a day back becomes now..now+1 day; SetFilterDates later copies
            // these settings into the pickers.
            if (Properties.Settings.Default.Sidebar_dtStartDate < DateTime.Now.AddYears(-1))
            {
                Properties.Settings.Default.Sidebar_dtStartDate = DateTime.Now;
                Properties.Settings.Default.Sidebar_dtEndDate = DateTime.Now.AddDays(1);
            }
        }

        /// <summary>
        /// Fires once: redraws the vector image and then stops itself until RefreshAfterDelay
        /// starts it again.
        /// </summary>
        private void _rainKmlUpdateTimer_Tick(object sender, EventArgs e)
        {
            Console.WriteLine("Rain Radar KML Update tick");
            Map.MapEngine.RedrawVectorImage();
            _rainKmlUpdateTimer.Stop();
        }

        public DateTime StartDate => _dtStartDate.Value;
        public DateTime EndDate => _dtEndDate.Value;

        /// <summary>
        /// Fixed bounds; they do not read the altitude range bar.
        /// </summary>
        public int LowerAltitudeRange => 0;
        public int UpperAltitudeRange => 100000;

        /// <summary>
        /// Wind altitude in feet, always a multiple of 1000 because it is the slider value times
        /// 1000.
        /// </summary>
        public int WindAltitude { get; private set; }

        /// <summary>
        /// Copies the stored dates into the pickers and applies the filters; each assignment that
        /// changes a picker value also raises ValueChanged, which calls ApplyFilters too, so
        /// filters can be applied up to three times.
        /// </summary>
        public void SetFilterDates()
        {
            _dtStartDate.Value = Properties.Settings.Default.Sidebar_dtStartDate;
            _dtEndDate.Value = Properties.Settings.Default.Sidebar_dtEndDate;
            ApplyFilters();
        }

        /// <summary>
        /// Rebuilds the layer tree while keeping top-level expansion; the check handler is detached
        /// so nodes added with preset check states do not write settings or redraw during the
        /// rebuild.
        /// </summary>
        internal void ReloadTreeLayers()
        {
            _treeViewLayers.AfterCheck -= treeViewLayers_AfterCheck;
            // Only top-level node names are recorded, and only nodes whose Name matches after the
            // rebuild are re-expanded.
            var expandedNodes = _treeViewLayers.Nodes.Cast<TreeNode>().Where(n => n.IsExpanded).Select(n => n.Name).ToList();
            IDictionary<EntityType, bool> nodesChecked = new Dictionary<EntityType, bool>();
            _treeViewLayers.Nodes.Clear();

            // TreeMenuContext gives each toggle node Name = its untranslated text and Tag = its
            // entity; the check handler relies on both.
            VectorManager.Instance.PopulateFiltersMenu(new TreeMenuContext(_treeViewLayers, _treeViewLayers.Nodes));
            foreach (var key in nodesChecked.Keys)
            {
                if (_treeViewLayers.Nodes.ContainsKey(key.ToString()))
                {
                    // restore the check
                    _treeViewLayers.Nodes[key.ToString()].Checked = nodesChecked[key];
                }
                else
                {
                    // add it
                    var entityNode = new TreeNode(key.ToString())
                    {
                        Name = key.ToString(),
                        Text = _vocab.GetEnumText(key, false),
                        Checked = nodesChecked[key],
                        Tag = key
                    };
                    switch (key)
                    {
                        case EntityType.Runway:
                        case EntityType.Navaid:
                        case EntityType.Airspace:
                        case EntityType.UserWaypoint:
                        case EntityType.RouteLeg:
                        case EntityType.Notam:
                            continue;
                        default:
                            _treeViewLayers.Nodes.Add(entityNode);
                            break;
                    }
                }
               
            }

            // restore the node expansion
            foreach (var nodeName in expandedNodes)
            {
                // Null-conditional because a node expanded before the rebuild may no longer exist.
                _treeViewLayers.Nodes[nodeName]?.Expand();
            }

            // Reattached before the fixed nodes are added; their programmatic Checked assignments
            // still raise AfterCheck, but with TreeViewAction.Unknown, which the handler ignores.
            _treeViewLayers.AfterCheck += treeViewLayers_AfterCheck;

            // Nodes added by text get an empty Name, so the name-based DisplaySettings switch in
            // the handler never matches them; they are handled through their Tag.
            var weatherNode = _treeViewLayers.Nodes.Add("Weather");
            weatherNode.Tag = EntityType.Weather;
            weatherNode.Checked = SettingsManager.ShowWeatherOnMap;

            var airfieldWeatherOption = weatherNode.Nodes.Add("Airfield Weather");
            airfieldWeatherOption.Tag = SidebarWeatherType.Airfield;
            airfieldWeatherOption.Checked = SettingsManager.ShowAirfieldWeatherOnMap;

            var windOption = weatherNode.Nodes.Add("Wind");
            windOption.Tag = SidebarWeatherType.Wind;
            windOption.Checked = SettingsManager.ShowWindWithWeather;

            var rainRadarOption = weatherNode.Nodes.Add("Rain Radar");
            rainRadarOption.Tag = SidebarWeatherType.RainRadar;
            rainRadarOption.Checked = SettingsManager.ShowRainradarOnMap;

            var annotationsNode = _treeViewLayers.Nodes.Add("Map Annotations");
            annotationsNode.Tag = EntityType.Annotation;
            annotationsNode.Checked = SettingsManager.ShowMapAnnotations;

            var pointsOfInterestNode = _treeViewLayers.Nodes.Add("Points Of Interest");
            pointsOfInterestNode.Tag = EntityType.PointOfInterest;
            // Inverted because the setting stores hidden rather than shown; the same holds for map
            // documents below.
            pointsOfInterestNode.Checked = !SettingsManager.HidePointsOfInterest;

            var mapDocNode = _treeViewLayers.Nodes.Add("Map Documents");
            mapDocNode.Tag = EntityType.EpicMapDocument;
            mapDocNode.Checked = !SettingsManager.HideDocumentsOnMap;

            weatherNode.Expand();
        }

        /// <summary>
        /// Debounces redraws: marshals to the UI thread, then restarts the countdown, so calls less
        /// than five seconds apart produce one redraw five seconds after the last call.
        /// </summary>
        private void RefreshAfterDelay()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(RefreshAfterDelay));
                return;
            }

            if (_rainKmlUpdateTimer.Enabled)
            {
                _rainKmlUpdateTimer.Stop();
            }
            _rainKmlUpdateTimer.Start();
        }

        /// <summary>
        /// Routes a user check change to the setting it controls and redraws the map; the root node
        /// is found first because the root's Tag decides how a child's Tag or Name is read.
        /// </summary>
        private void treeViewLayers_AfterCheck(object sender, TreeViewEventArgs e)
        {
            _clickedNodeName = string.Empty;
            // Programmatic Checked changes arrive as TreeViewAction.Unknown and stop here,
            // including the parent ticks made by TreeMenuContext.
            if (e.Node == null || e.Action == TreeViewAction.Unknown)
            {
                return;
            }

            _clickedNodeName = e.Node.Name;
            var rootNode = e.Node;
            while (rootNode.Parent != null)
            {
                rootNode = rootNode.Parent;
            }

            // Switching weather on re-applies the rain radar child's tick to its setting;
            // switching it off leaves the rain radar setting as it was.
            if (e.Node.Tag is EntityType && (EntityType)e.Node.Tag == EntityType.Weather)
            {
                SettingsManager.ShowWeatherOnMap = e.Node.Checked;
                TreeNode rainRadarNode = null;
                foreach (TreeNode childNode in e.Node.Nodes)
                {
                    // Casts every Weather child's Tag to SidebarWeatherType, matching how
                    // ReloadTreeLayers tags them.
                    if ((SidebarWeatherType)childNode.Tag == SidebarWeatherType.RainRadar)
                    {
                        rainRadarNode = childNode;
                        break;
                    }
                }
                if (SettingsManager.ShowWeatherOnMap && rainRadarNode != null)
                {
                    SettingsManager.ShowRainradarOnMap = rainRadarNode.Checked;
                }
            }
            else if (e.Node.Tag is EntityType && (EntityType)e.Node.Tag == EntityType.Airspace)
            {
                VectorRenderer<AirspaceDefinition> airspaceRenderer = VectorManager.Instance.GetRenderer<AirspaceDefinition>();
                if (airspaceRenderer != null)
                {
                    airspaceRenderer.Filter.ShowOnMap = e.Node.Checked;
                }
            }

            // Roots with no Tag skip every setting update here but still reach the name switch and
            // the redraw.
            if (rootNode.Tag != null)
            {
                // Accepts either an EntityType value or a string with an "EntityType." prefix:
                // "EntityType.Airspace" becomes "Airspace"; a Tag naming no EntityType makes
                // Enum.Parse throw.
                var rootType = (EntityType)Enum.Parse(typeof(EntityType), rootNode.Tag.ToString().Replace("EntityType.", string.Empty));
                if (rootNode == e.Node)
                {
                    switch (rootType)
                    {
                        case EntityType.Annotation:
                            SettingsManager.ShowMapAnnotations = e.Node.Checked;
                            break;
                        case EntityType.PointOfInterest:
                            SettingsManager.HidePointsOfInterest = !e.Node.Checked;
                            break;
                        case EntityType.EpicMapDocument:
                            SettingsManager.HideDocumentsOnMap = !e.Node.Checked;
                            break;
                    }
                }
                else if (rootType == EntityType.Weather)
                {
                    switch ((SidebarWeatherType)e.Node.Tag)
                    {
                        case SidebarWeatherType.Airfield:
                            SettingsManager.ShowAirfieldWeatherOnMap = e.Node.Checked;
                            break;
                        case SidebarWeatherType.Wind:
                            SettingsManager.ShowWindWithWeather = e.Node.Checked;
                            break;
                        case SidebarWeatherType.RainRadar:
                            SettingsManager.ShowRainradarOnMap = e.Node.Checked;
                            break;
                    }
                }
                else if (rootType == EntityType.Airspace)
                {
                    // The child's Name carries the class: "AirspaceClass.C" is stripped to "C"
                    // before parsing, and the check state is saved for that class.
                    AirspaceInfoService.SaveAirspaceClass((AirspaceClass)Enum.Parse(typeof(AirspaceClass), e.Node.Name.Replace("AirspaceClass.", string.Empty)), e.Node.Checked);
                }
            }

            // Last dotted segment of the Name: "EntityType.Runway" gives "Runway"; with no dot
            // LastIndexOf returns -1 and the whole Name is used; this runs for nodes at any depth,
            // apart from the root branch above.
            var entityName = e.Node.Name.Substring(e.Node.Name.LastIndexOf('.') + 1);
            var onOff = e.Node.Checked ? OnOff.On : OnOff.Off;
            switch (entityName)
            {
                case "Airfield":
                    DisplaySettings.Current.ShowAirfields = onOff;
                    break;
                case "RouteLeg":
                    DisplaySettings.Current.ShowRouteDisplay = onOff;
                    break;
                case "Runway":
                    DisplaySettings.Current.ShowRunways = onOff;
                    break;
                case "UserWaypoint":
                    DisplaySettings.Current.ShowUserWayPoints = onOff;
                    break;
                case "Weather":
                    DisplaySettings.Current.ShowWeather = onOff;
                    break;
                case "Navaid":
                    DisplaySettings.Current.ShowNavaids = onOff;
                    break;
            }

            // Only top-level nodes can be found by key here, so a ticked child is not scrolled
            // into view.
            if (!string.IsNullOrEmpty(_clickedNodeName) && _treeViewLayers.Nodes.ContainsKey(_clickedNodeName))
            {
                _treeViewLayers.Nodes[_clickedNodeName].EnsureVisible();
            }
            _treeViewLayers.Focus();
            Map.MapEngine.RedrawVectorImage();
            Map.MapEngine.RefreshDynamicLayer();
        }

        /// <summary>
        /// Keeps the colour card form in step with the parent's visibility; does nothing once the
        /// form has closed.
        /// </summary>
        internal void ParentBecameVisible(bool visible)
        {
            if (_weatherColourCardForm == null)
            {
                return;
            }

            if (visible)
            {
                _weatherColourCardForm.Show();
            }
            else
            {
                _weatherColourCardForm.Hide();
            }
        }

        /// <summary>
        /// Clearing the reference makes ParentBecameVisible stop showing a closed form.
        /// </summary>
        private void _weatherColourCardForm_Closed(object sender, EventArgs e)
        {
            _weatherColourCardForm = null;
        }

        private void altitudeBar_LowerRangeChanged(object sender, EventArgs e)
        {
            ApplyFilters();
        }

        private void altitudeBar_UpperRangeChanged(object sender, EventArgs e)
        {
            ApplyFilters();
        }

        private void dateTimePickers_ValueChanged(object sender, EventArgs e)
        {
            ApplyFilters();
        }

        /// <summary>
        /// The TrackBar keeps its default 0 to 10 range, so wind altitude spans 0 to 10000 ft in
        /// 1000 ft steps; e.g. value 7 gives 7000 and the label "7000 ft".
        /// </summary>
        private void trkAltitude_Scroll(object sender, EventArgs e)
        {
            WindAltitude = trkAltitude.Value * 1000;
            lblAlt.Text = $"{trkAltitude.Value * 1000} ft";
            WindAltitudeChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The date pickers and the hidden altitude bar are data-bound with OnPropertyChanged, so
        /// each change is written straight back into the application settings.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SideBarFiltersControl));
            this._treeViewLayers = new System.Windows.Forms.TreeView();
            this._treeImageList = new System.Windows.Forms.ImageList(this.components);
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this._dtStartDate = new System.Windows.Forms.DateTimePicker();
            this._lblFromDate = new Garvelin.Desktop.Controls.GarvelinLabel();
            this.panel2 = new System.Windows.Forms.Panel();
            this._dtEndDate = new System.Windows.Forms.DateTimePicker();
            this._lblToDate = new Garvelin.Desktop.Controls.GarvelinLabel();
            this.lblAlt = new System.Windows.Forms.Label();
            this.trkAltitude = new System.Windows.Forms.TrackBar();
            this.label1 = new System.Windows.Forms.Label();
            this._altitudeTrackBar = new PRITEDEX.Freedom.Desktop.UI.UserControls.TrackBarMaxMinTextbox();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trkAltitude)).BeginInit();
            this.SuspendLayout();
            // 
            // _treeViewLayers
            // 
            this._treeViewLayers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._treeViewLayers.CheckBoxes = true;
            this._treeViewLayers.ImageIndex = 0;
            this._treeViewLayers.ImageList = this._treeImageList;
            this._treeViewLayers.Location = new System.Drawing.Point(6, 82);
            this._treeViewLayers.Name = "_treeViewLayers";
            this._treeViewLayers.SelectedImageIndex = 0;
            this._treeViewLayers.Size = new System.Drawing.Size(252, 187);
            this._treeViewLayers.TabIndex = 20;
            // 
            // _treeImageList
            // 
            this._treeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_treeImageList.ImageStream")));
            this._treeImageList.TransparentColor = System.Drawing.Color.Transparent;
            this._treeImageList.Images.SetKeyName(0, "blank.png");
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.panel1);
            this.flowLayoutPanel1.Controls.Add(this.panel2);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(176, 76);
            this.flowLayoutPanel1.TabIndex = 19;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this._dtStartDate);
            this.panel1.Controls.Add(this._lblFromDate);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(170, 32);
            this.panel1.TabIndex = 10;
            // 
            // _dtStartDate
            // 
            this._dtStartDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._dtStartDate.CustomFormat = "dd MMM yyyy   HH:mm";
            this._dtStartDate.DataBindings.Add(new System.Windows.Forms.Binding("Value", Properties.Settings.Default, "Sidebar_dtStartDate", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this._dtStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this._dtStartDate.Location = new System.Drawing.Point(35, 5);
            this._dtStartDate.Name = "_dtStartDate";
            this._dtStartDate.Size = new System.Drawing.Size(135, 20);
            this._dtStartDate.TabIndex = 6;
            this._dtStartDate.Value = Properties.Settings.Default.Sidebar_dtStartDate;
            this._dtStartDate.ValueChanged += new System.EventHandler(this.dateTimePickers_ValueChanged);
            // 
            // _lblFromDate
            // 
            this._lblFromDate.BackColor = System.Drawing.Color.Transparent;
            this._lblFromDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblFromDate.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblFromDate.Location = new System.Drawing.Point(0, 4);
            this._lblFromDate.Name = "_lblFromDate";
            this._lblFromDate.Size = new System.Drawing.Size(100, 23);
            this._lblFromDate.TabIndex = 7;
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.Controls.Add(this._dtEndDate);
            this.panel2.Controls.Add(this._lblToDate);
            this.panel2.Location = new System.Drawing.Point(3, 41);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(170, 32);
            this.panel2.TabIndex = 8;
            // 
            // _dtEndDate
            // 
            this._dtEndDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._dtEndDate.CustomFormat = "dd MMM yyyy   HH:mm";
            this._dtEndDate.DataBindings.Add(new System.Windows.Forms.Binding("Value", Properties.Settings.Default, "Sidebar_dtEndDate", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this._dtEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this._dtEndDate.Location = new System.Drawing.Point(35, 4);
            this._dtEndDate.Name = "_dtEndDate";
            this._dtEndDate.Size = new System.Drawing.Size(135, 20);
            this._dtEndDate.TabIndex = 7;
            this._dtEndDate.Value = Properties.Settings.Default.Sidebar_dtEndDate;
            this._dtEndDate.ValueChanged += new System.EventHandler(this.dateTimePickers_ValueChanged);
            // 
            // _lblToDate
            // 
            this._lblToDate.BackColor = System.Drawing.Color.Transparent;
            this._lblToDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblToDate.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblToDate.Location = new System.Drawing.Point(0, 2);
            this._lblToDate.Name = "_lblToDate";
            this._lblToDate.Size = new System.Drawing.Size(100, 23);
            this._lblToDate.TabIndex = 0;
            // 
            // lblAlt
            // 
            this.lblAlt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAlt.AutoSize = true;
            this.lblAlt.Location = new System.Drawing.Point(211, 291);
            this.lblAlt.Name = "lblAlt";
            this.lblAlt.Size = new System.Drawing.Size(48, 13);
            this.lblAlt.TabIndex = 24;
            this.lblAlt.Text = "10000 m";
            // 
            // trkAltitude
            // 
            this.trkAltitude.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trkAltitude.LargeChange = 2;
            this.trkAltitude.Location = new System.Drawing.Point(88, 275);
            this.trkAltitude.Name = "trkAltitude";
            this.trkAltitude.Size = new System.Drawing.Size(117, 45);
            this.trkAltitude.TabIndex = 23;
            this.trkAltitude.Scroll += new System.EventHandler(this.trkAltitude_Scroll);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 291);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(76, 13);
            this.label1.TabIndex = 22;
            this.label1.Text = "Wind Altitude: ";
            // 
            // _altitudeTrackBar
            // 
            this._altitudeTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._altitudeTrackBar.DataBindings.Add(new System.Windows.Forms.Binding("LowerRange", Properties.Settings.Default, "Sidebar_Altitudebar_LowerRange", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this._altitudeTrackBar.DataBindings.Add(new System.Windows.Forms.Binding("UpperRange", Properties.Settings.Default, "Sidebar_AltitudeBar_UpperRange", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this._altitudeTrackBar.Location = new System.Drawing.Point(190, 3);
            this._altitudeTrackBar.LowerRange = Properties.Settings.Default.Sidebar_Altitudebar_LowerRange;
            this._altitudeTrackBar.MaxValue = 10000;
            this._altitudeTrackBar.MinValue = 0;
            this._altitudeTrackBar.Name = "_altitudeTrackBar";
            this._altitudeTrackBar.Padding = new System.Windows.Forms.Padding(1);
            this._altitudeTrackBar.Size = new System.Drawing.Size(68, 258);
            this._altitudeTrackBar.TabIndex = 21;
            this._altitudeTrackBar.UpperRange = Properties.Settings.Default.Sidebar_AltitudeBar_UpperRange;
            this._altitudeTrackBar.Visible = false;
            this._altitudeTrackBar.LowerRangeChanged += new System.EventHandler(this.altitudeBar_LowerRangeChanged);
            this._altitudeTrackBar.UpperRangeChanged += new System.EventHandler(this.altitudeBar_UpperRangeChanged);
            // 
            // SideBarFiltersControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblAlt);
            this.Controls.Add(this.trkAltitude);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._altitudeTrackBar);
            this.Controls.Add(this._treeViewLayers);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "SideBarFiltersControl";
            this.Size = new System.Drawing.Size(261, 322);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trkAltitude)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Tags of the Weather node's children; the check handler casts child Tags to this type.
        /// </summary>
        private enum SidebarWeatherType
        {
            Airfield = 0,
            Wind = 1,
            RainRadar = 2
        }
    }
}
