/*
 * Shows the order of battle and the situational data (control measures, obstacles, indirect fire,
 * NBC missions) as a checkable tree and keeps that tree in step with the data. Orbat and
 * situational-data events are marshalled to the UI thread and debounced by a timer that ends in
 * Populate, which builds a fresh node tree and merges it into the existing one so matching nodes
 * survive. Selecting a node zooms the map to the item's location or bounding box, and checking or
 * unchecking a node sets the item's Filtered or Visible flag, redraws the map and schedules a
 * delayed save of that category's filters. After each change in tree height the control resizes
 * itself and its hosting OutlookPanel and raises HeightChanged. OutlookPanel must be set before
 * the control loads, because Load calls Populate, which reads OutlookPanel.IsCollapsed.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
using Garvelin.Common;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Core;
using Garvelin.Charts.Management;
using Garvelin.Windows.UI.Orbat;
using Garvelin.Components.Common;
using Orbat = Garvelin.Core.Orbat;
using OrbatGroup = Garvelin.Core.OrbatGroup;
using OrbatPlayer = Garvelin.Core.OrbatPlayer;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public partial class OrbatSidebarPanel : UserControl
    {
        #region private vars and props

        /// <summary>
        /// Source of the forces, groups and players used by AddForces; read on every Populate, so
        /// later changes to its contents show up on the next rebuild.
        /// </summary>
        private Orbat _orbat;
        private readonly IMapSceneManager _mapSceneManager;
        /// <summary>
        /// Player last right-clicked; set only by tv_NodeMouseClick, while properties_Click reads
        /// the menu's Tag instead.
        /// </summary>
        private OrbatPlayer clickedPlayer;
        private MenuItem _miProperties = new MenuItem("Properties");
        /// <summary>
        /// The shared right-click menu; its Tag carries the player, obstacle or plan the menu was
        /// opened for, and properties_Click picks the dialog from that Tag's type.
        /// </summary>
        private ContextMenu _contextMenu = new ContextMenu();
        /// <summary>
        /// Cache of colour-swatch icons used as node images, keyed by an "R-G-B" string through
        /// GetImageIndex.
        /// </summary>
        private ImageList _imageList = new ImageList();
        private OutlookPanel _outlookPanel;
        /// <summary>
        /// Debounce timer for orbat and situational-data changes; each new event restarts it, so
        /// Populate runs only once the events have stopped for the full interval.
        /// </summary>
        private System.Windows.Forms.Timer _orbatChangedTimer;
        /// <summary>
        /// Counters reset at the start of each merge and written to the console afterwards; Merge
        /// increments them as nodes are matched, added or removed.
        /// </summary>
        private int _nodesAdded, _nodesRemoved, _nodesMatched;
        /// <summary>
        /// True while Populate merges, so tv_AfterExpand skips its own resize and Populate does a
        /// single size update when the merge ends.
        /// </summary>
        private bool _suspendResize;
        /// <summary>
        /// One save timer per filter category; unlike the orbat timer these are not restarted, so a
        /// save fires a fixed time after the first check change and covers every change made during
        /// that wait.
        /// </summary>
        private System.Windows.Forms.Timer _playerFilterTimer;
        private System.Windows.Forms.Timer _cmFilterTimer;
        private System.Windows.Forms.Timer _nbcFilterTimer;
        private System.Windows.Forms.Timer _ifFilterTimer;
        private System.Windows.Forms.Timer _obsFilterTimer;
        /// <summary>
        /// Delays a second map redraw after a check change, so the map is redrawn once at once and
        /// once more a moment later.
        /// </summary>
        private System.Windows.Forms.Timer _redrawTimer;

        /// <summary>
        /// The setter goes through SetOutlookPanel so that the panel's Expanded event is hooked.
        /// </summary>
        public OutlookPanel OutlookPanel
        {
            get { return _outlookPanel; }
            set { SetOutlookPanel(value); }
        }

        #endregion

        #region events

        /// <summary>
        /// Raised with the measured tree height (not including the button) whenever Populate, a
        /// collapse or an expand changes the layout.
        /// </summary>
        public event EventHandler<EventArgs<int>> HeightChanged;

        #endregion

        #region Constructors


        /// <summary>
        /// Only stores the arguments and creates the timers; event hookup and the first Populate
        /// wait for Load, when the control has a handle and the OutlookPanel should be assigned.
        /// </summary>
        public OrbatSidebarPanel(IMapSceneManager mapSceneManager, Orbat orbat)
        {
            _orbat = orbat;
            _mapSceneManager = mapSceneManager;
            InitializeComponent();

            // *** The new timer is used to wait a little bit before processing the orbat updated event. ***
            // *** If another orbat update event is received before it expires, it's reset and the wait  ***
            // *** period is extended.                                                                    ***

            _orbatChangedTimer = new System.Windows.Forms.Timer();
            // 2000 ms of quiet after the last orbat or situational-data event before the tree is
            // rebuilt.
            _orbatChangedTimer.Interval = 2000;
            _orbatChangedTimer.Tick += _orbatChangedTimer_Tick;

            // Each filter-save timer waits 2000 ms from the first change in its category before
            // writing that category's filters.
            _playerFilterTimer = new System.Windows.Forms.Timer();
            _playerFilterTimer.Interval = 2000;
            _playerFilterTimer.Tick += _playerFilterTimer_Tick;

            _cmFilterTimer = new System.Windows.Forms.Timer();
            _cmFilterTimer.Interval = 2000;
            _cmFilterTimer.Tick += _cmFilterTimer_Tick;

            _nbcFilterTimer = new System.Windows.Forms.Timer();
            _nbcFilterTimer.Interval = 2000;
            _nbcFilterTimer.Tick += _nbcFilterTimer_Tick;

            _ifFilterTimer = new System.Windows.Forms.Timer();
            _ifFilterTimer.Interval = 2000;
            _ifFilterTimer.Tick += _ifFilterTimer_Tick;

            _obsFilterTimer = new System.Windows.Forms.Timer();
            _obsFilterTimer.Interval = 2000;
            _obsFilterTimer.Tick += _obsFilterTimer_Tick;

            // Redraw delay is shorter than the save delays: 1000 ms.
            _redrawTimer = new System.Windows.Forms.Timer();
            _redrawTimer.Interval = 1000;
            _redrawTimer.Tick += _redrawTimer_Tick;
        }

        /// <summary>
        /// Each tick handler stops its own timer first, so every timer acts as a one-shot that the
        /// matching Initiate or DelayedRedraw method starts again.
        /// </summary>
        private void _redrawTimer_Tick(object sender, EventArgs e)
        {
            _redrawTimer.Stop();
            _mapSceneManager.RedrawVectorImage();
        }

        /// <summary>
        /// Writes all obstacle filters in one call, so several check changes within the wait cost
        /// one save.
        /// </summary>
        private void _obsFilterTimer_Tick(object sender, EventArgs e)
        {
            _obsFilterTimer.Stop();
            OrbatManager.Instance.SituationalData.SaveObstacleFilters();
        }

        private void _ifFilterTimer_Tick(object sender, EventArgs e)
        {
            _ifFilterTimer.Stop();
            OrbatManager.Instance.SituationalData.SaveIndirectFireFilters();
        }

        private void _nbcFilterTimer_Tick(object sender, EventArgs e)
        {
            _nbcFilterTimer.Stop();
            OrbatManager.Instance.SituationalData.SaveNbcFilters();
        }

        private void _cmFilterTimer_Tick(object sender, EventArgs e)
        {
            _cmFilterTimer.Stop();
            OrbatManager.Instance.SituationalData.SaveControlMeasureFilters();
        }

        private void _playerFilterTimer_Tick(object sender, EventArgs e)
        {
            _playerFilterTimer.Stop();
            // Player filters are saved through OrbatManager itself, the other categories through
            // its SituationalData.
            OrbatManager.Instance.SavePlayerFilters();
        }

        /// <summary>
        /// Fires once the stream of change events has paused for the interval; stopping first keeps
        /// one burst from rebuilding the tree more than once.
        /// </summary>
        void _orbatChangedTimer_Tick(object sender, EventArgs e)
        {
            Console.WriteLine("**** Sidebar: Orbat Change Elapsed {0}", DateTime.Now.ToLongTimeString());
            if (_orbatChangedTimer.Enabled) _orbatChangedTimer.Stop();
            Populate();
        }

        private void OrbatSidebarPanel_Load(object sender, EventArgs e)
        {
            // The menu item is wired here rather than in the constructor, so the handler is
            // attached once per load.
            _contextMenu.MenuItems.Add(_miProperties);
            _miProperties.Click += new EventHandler(properties_Click);
            tv.ImageList = _imageList;
            // Adds a swatch for the colour built from these components before any node asks for
            // one, so it is the first image in the list.
            GetImageIndex(new OrbatColour(255, 255, 255, 255));

            //// Register for orbat events
            OrbatManager.Instance.OrbatReceived += Instance_OrbatReceived;
            // Both orbat events and the situational-data event below feed the same refresh path; a
            // received orbat repopulates at once, while changes go through the debounce timer.
            OrbatManager.Instance.OrbatChanged += Instance_OrbatChanged;

            // *** Register for situational data changes ***

            OrbatManager.Instance.SituationalData.SituationalDataUpdated += SituationalData_SituationalDataUpdated;
            // First build of the tree; Populate returns at once if the OutlookPanel is collapsed
            // and runs again when it is expanded.
            Populate();
        }

        /// <summary>
        /// Events may arrive off the UI thread; the handler re-queues itself through BeginInvoke
        /// and returns, so the body runs only on the UI thread.
        /// </summary>
        void Instance_OrbatReceived(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => Instance_OrbatReceived(sender, e)));
                return;
            }

            // A whole new orbat is shown at once rather than waiting out the debounce.
            Populate();
            tv.Refresh();
        }

        void Instance_OrbatChanged(object sender, OrbatChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => Instance_OrbatChanged(sender, e)));
                return;
            }

            // Restarting the timer here means a burst of change events, e.g. ten events 500 ms
            // apart, leads to one Populate 2000 ms after the last one.
            InitiateOrbatUpdateTimer();
        }

        private void SituationalData_SituationalDataUpdated(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => SituationalData_SituationalDataUpdated(sender, e)));
                return;
            }

            InitiateOrbatUpdateTimer();
        }

        /// <summary>
        /// Stop then Start resets the countdown to the full interval even when the timer is already
        /// running.
        /// </summary>
        private void InitiateOrbatUpdateTimer()
        {
            if (_orbatChangedTimer.Enabled) _orbatChangedTimer.Stop();
            _orbatChangedTimer.Start();
        }

        /// <summary>
        /// Hooks Expanded on the new panel; the tree is only built while the panel is open, so it
        /// needs to hear when it opens.
        /// </summary>
        private void SetOutlookPanel(OutlookPanel outlookPanel)
        {
            _outlookPanel = outlookPanel;
            if (_outlookPanel != null)
            {
                _outlookPanel.Expanded += _outlookPanel_Expanded;
            }
        }

        /// <summary>
        /// Populate skips work while the panel is collapsed, so the tree is brought up to date when
        /// the panel opens (e.Value true).
        /// </summary>
        void _outlookPanel_Expanded(object sender, EventArgs<bool> e)
        {
            if (e.Value)
            {
                Populate();
            }
        }


        /// <summary>
        /// Handles the properties click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void properties_Click(object sender, EventArgs e)
        {
            // Only players, obstacles and plans get the menu in tv_NodeMouseClick, so these three
            // checks cover every Tag the menu can carry; each dialog is modal and disposed when it
            // closes.
            if (_contextMenu.Tag is OrbatPlayer)
            {
                using (PlayerPropertiesForm f = new PlayerPropertiesForm(_contextMenu.Tag as OrbatPlayer))
                {
                    f.ShowDialog();
                }
            }
            else if (_contextMenu.Tag is Obstacle)
            {
                using (ObstaclePropertiesForm f = new ObstaclePropertiesForm(_contextMenu.Tag as Obstacle))
                {
                    f.ShowDialog();
                }
            }
            else if (_contextMenu.Tag is PlanName)
            {
                using (ControlMeasurePropertiesForm f = new ControlMeasurePropertiesForm(_contextMenu.Tag as PlanName))
                {
                    f.ShowDialog();
                }
            }
        }

        #endregion

        #region Populate

        /// <summary>
        /// Populates the TreeView from an Orbat.
        /// </summary>
        public void Populate()
        {
            // Queues itself onto the UI thread when called from another thread, because it reads
            // and changes the tree view.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => Populate()));
                return;
            }

            // *** Do nothing if orbat panel is collapsed ***

            if (OutlookPanel.IsCollapsed)
            {
                // Nothing is built while collapsed; the Expanded handler calls Populate again when
                // the panel opens.
                return;
            }

            TreeNode root;

            //// Create the new orbat tree

            root = CreateNodesFromOrbat();

            //// If they're seeing the orbat for the first time, just populate with the new one

            if (tv.Nodes.Count == 0)
            {
                // With an empty view the new tree is simply attached and its top level expanded,
                // and no size update is done on this path.
                tv.Nodes.Add(root);
                root.Expand();
                return;
            }

            //// Otherwise, do a fancy merge

            Console.WriteLine(">>>>>> Begin Merge >>>>>>>");
            // Counters start from zero so the console summary covers only this merge.
            _nodesAdded = _nodesRemoved = _nodesMatched = 0;
            DateTime start = DateTime.Now;
            // BeginUpdate and SuspendLayout hold off painting and layout while many nodes are
            // changed, and _suspendResize keeps expand events from resizing midway.
            tv.BeginUpdate();
            tv.SuspendLayout();
            _suspendResize = true;
            // Merges into the existing root rather than replacing it, so nodes that still exist
            // keep their expanded, checked and selected state.
            Merge(tv.Nodes[0], root);
            // Re-sorts the whole tree by node text after the merge, since merged-in nodes are
            // appended at the end of their parent's list.
            tv.Sort();
            _suspendResize = false;
            tv.ResumeLayout();
            tv.EndUpdate();
            Console.WriteLine("<<<<<< End Merge <<<<<<<");
            Console.WriteLine("Time for merge {0} ms", (DateTime.Now - start).TotalMilliseconds);
            Console.WriteLine("Nodes Matched: {0}", _nodesMatched);
            Console.WriteLine("Nodes Added:   {0}", _nodesAdded);
            Console.WriteLine("Nodes Removed: {0}", _nodesRemoved);
            // The control height is compared against the tree height plus the button height before
            // anything is resized.
            Size size = new System.Drawing.Size(Width, GetTreeHeight());
            // Resizes, updates the OutlookPanel and raises HeightChanged only when that sum
            // differs from the current Height.
            if (Height != size.Height + btnDisplayProps.Height)
            {
                Console.WriteLine(">>> Size Update");
                Height = size.Height;
                RecalcuateOutlookPanelHeight(size.Height);

                if (HeightChanged != null)
                    HeightChanged(this, new EventArgs<int>(size.Height));
            }
        }

        /// <summary>
        /// Writes a node and all its descendants to the console, adding two spaces of indent for
        /// each level.
        /// </summary>
        private void DumpNode(TreeNode node, string indent)
        {
            Console.WriteLine("{0}{1}", indent, node.Text);
            foreach (TreeNode n in node.Nodes)
            {
                DumpNode(n, indent + "  ");
            }
        }

        /// <summary>
        /// Updates a node containing potentially new information from another node with the same Name
        /// </summary>
        /// <param name="first">The node to be updated</param>
        /// <param name="second">A node with the same name with potentially new information</param>
        private void Merge(TreeNode first, TreeNode second)
        {
            // Copies display data and the Tag from the new node into the existing one; Checked is
            // not copied, so an existing node keeps its check state and only added nodes take
            // theirs from the data.
            first.Name = second.Name;
            first.Text = second.Text;
            first.ImageIndex = second.ImageIndex;
            first.SelectedImageIndex = second.SelectedImageIndex;
            first.Tag = second.Tag;

            // Unmatched children are collected and removed after the loop, because removing from
            // first.Nodes while enumerating it would break the enumeration.
            List<TreeNode> removedNodes = new List<TreeNode>();

            // *** Run through the first TreeNode's child nodes to see if the second TreeNode ***
            // *** has a child with the same name                                            ***

            foreach (TreeNode firstChild in first.Nodes)
            {
                bool found = false;
                foreach (TreeNode secondChild in second.Nodes)
                {
                    // Nodes named "##ignore##" are skipped in both passes, so they are neither
                    // matched nor added.
                    if (secondChild.Name == "##ignore##") continue; //ignore ignore node

                    // *** Basically run through all the second nodes' child nodes and look for   ***
                    // *** matches to the first node's children. If a match is found, merge them  ***
                    // *** and recurse into the merge function. If it's not found, remove it      ***

                    if (IsSameNode(firstChild, secondChild))
                    {
                        _nodesMatched++;
                        found = true;
                        // The first matching new child wins and the merge recurses into it; e.g.
                        // an existing force node tagged "Red" merges with the new "Red" node and
                        // their group children are then compared in turn.
                        Merge(firstChild, secondChild);
                        break;
                    }
                }
                // An existing child with no match among the new children is dropped, e.g. a player
                // no longer in its group.
                if (!found)
                {
                    Console.WriteLine("Did not find {0} in second - removing", firstChild.Text);
                    _nodesRemoved++;
                    removedNodes.Add(firstChild);
                }
            }

            // *** Removed nodes ***

            foreach (TreeNode removedNode in removedNodes)
            {
                // Removal happens before the add pass, so the add pass compares against the
                // surviving children only.
                first.Nodes.Remove(removedNode);
            }

            // *** New Nodes ***

            foreach (TreeNode secondChild in second.Nodes)
            {

                // Second pass: any new child without a match among the existing children is added;
                // matched ones were already merged in the first pass.
                if (secondChild.Name == "##ignore##") continue; //ignore ignore node

                bool found = false;

                foreach (TreeNode firstChild in first.Nodes)
                {
                    // *** If the first child and the second node are the same, we can ***
                    // *** exit here as the merge is handled at the top of this        ***
                    // *** loop and we don't need to do anything.                      ***

                    if (IsSameNode(secondChild, firstChild))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found) // If it's not found, add it
                {
                    Console.WriteLine("Did not find {0} in first - adding", secondChild.Text);
                    _nodesAdded++;
                    // The node object is moved from the freshly built tree into the live one
                    // together with its whole subtree, so it appears with its children and checked
                    // state.
                    first.Nodes.Add(secondChild);
                }
            }
        }

        /// <summary>
        /// Identity for merging comes from the first node's Tag type: both null, equal strings, or
        /// equal ids of the same item type (Id, PuId, MissionId, CloudId); a Tag of any other type
        /// never matches.
        /// </summary>
        private bool IsSameNode(TreeNode first, TreeNode second)
        {
            bool result = false;
            if (first != null && second != null)
            {
                // Two untagged nodes count as the same; the "Orbat" root carries no Tag, so old
                // and new roots always match this way.
                if (first.Tag == null && second.Tag == null)
                {
                    result = true;
                }
                else if (first.Tag is string)
                {
                    string val = first.Tag as string;
                    if (second.Tag is string && val == (string)second.Tag)
                    {
                        result = true;
                    }
                }
                else if (first.Tag is OrbatGroup)
                {
                    int id = (first.Tag as OrbatGroup).Id;
                    if (second.Tag is OrbatGroup && id == ((OrbatGroup)second.Tag).Id)
                    {
                        result = true;
                    }
                }
                else if (first.Tag is OrbatPlayer)
                {
                    int id = (first.Tag as OrbatPlayer).PuId;
                    if (second.Tag is OrbatPlayer && id == ((OrbatPlayer)second.Tag).PuId)
                    {
                        result = true;
                    }
                }
                else if (first.Tag is PlanName)
                {
                    int id = (first.Tag as PlanName).Id;
                    if (second.Tag is PlanName && id == ((PlanName)second.Tag).Id)
                    {
                        result = true;
                    }
                }
                else if (first.Tag is ControlMeasure)
                {
                    // Control measures carry no id here, so two measures match only when their
                    // GetHashCode results are equal.
                    int id = (first.Tag as ControlMeasure).GetHashCode();
                    if (second.Tag is ControlMeasure && id == ((ControlMeasure)second.Tag).GetHashCode())
                    {
                        result = true;
                    }
                }
                else if (first.Tag is Obstacle)
                {
                    int id = (first.Tag as Obstacle).MissionId;
                    if (second.Tag is Obstacle && id == ((Obstacle)second.Tag).MissionId)
                    {
                        result = true;
                    }
                }
                else if (first.Tag is NbcMission)
                {
                    int id = (first.Tag as NbcMission).CloudId;
                    if (second.Tag is NbcMission && id == ((NbcMission)second.Tag).CloudId)
                    {
                        result = true;
                    }
                }
                else if (first.Tag is IndirectFireElement)
                {
                    int id = (first.Tag as IndirectFireElement).MissionId;
                    if (second.Tag is IndirectFireElement && id == ((IndirectFireElement)second.Tag).MissionId)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Creates a TreeView from an Orbat object.
        /// </summary>
        /// <returns></returns>
        private TreeNode CreateNodesFromOrbat()
        {

            // The root is left without a Tag, so IsSameNode matches old and new roots through the
            // null-Tag rule.
            TreeNode root = new TreeNode("Orbat");
            root.Checked = true;

            // Add all players that have an associated force belonging to the orbat.

            TreeNode forcesnode = new TreeNode("Forces");
            // Category and force nodes are tagged with strings, so the merge matches them by text;
            // the item nodes under them are tagged with the data objects.
            forcesnode.Tag = forcesnode.Text;
            forcesnode.Checked = true;
            root.Nodes.Add(forcesnode);
            AddForces(forcesnode);

            // set up the control measure node assuming they'll be shown. As above, we add them even if
            // they are empty in case they arrive later.

            AddControlMeasurePlans(root);
            // Every category node is created even when it has no items, so a category filled later
            // merges under an existing node.
            AddObstacles(root);
            AddIndirectFire(root);
            AddNbcMissions(root);

            return root;
        }

        /// <summary>
        /// Scales each component by 255, e.g. 0.5 becomes 127 after truncation, builds a key such
        /// as "127-0-255", and returns the cached image index when that key already exists.
        /// </summary>
        private int GetImageIndex(OrbatColour oc)
        {
            Color c = Color.FromArgb((int)(oc.R * 255.0F), (int)(oc.G * 255.0F), (int)(oc.B * 255.0F));
            string key = String.Format("{0}-{1}-{2}", c.R, c.G, c.B);
            if (_imageList.Images.ContainsKey(key))
                return _imageList.Images.IndexOfKey(key);

            // The swatch is a 15x15 bitmap with a one-pixel black outline at (2,2) of size 11x11,
            // filled with the colour from (3,3) over 10x10 pixels.
            Bitmap bmp = new Bitmap(15, 15);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                using (Pen blackPen = new Pen(Color.Black, 1))
                {
                    g.DrawRectangle(blackPen, 2, 2, 11, 11);
                }
                using (Brush b = new SolidBrush(c))
                {
                    g.FillRectangle(b, new Rectangle(3, 3, 10, 10));
                }
            }

            _imageList.Images.Add(key, bmp);
            // The image just added is last in the list, so Count - 1 is its index.
            return _imageList.Images.Count - 1;
        }

        /// <summary>
        /// One node per force in name order, each tagged with the force name, followed by its
        /// top-level groups in name order.
        /// </summary>
        private void AddForces(TreeNode nodeRoot)
        {
            foreach (OrbatForce force in _orbat.Forces.OrderBy(f => f.Name))
            {
                TreeNode forcenode = new TreeNode(force.Name);
                nodeRoot.Nodes.Add(forcenode);
                forcenode.Checked = true;
                forcenode.Tag = force.Name;
                foreach (OrbatGroup grp in force.GetChildren().OrderBy(g => g.Name))
                {
                    AddGroupsAndPlayers(forcenode, grp);
                }
            }
        }

        /// <summary>
        /// Depth-first: the group's node is added, then its child groups recursively by name, then
        /// its players by PuId, so players appear after subgroups.
        /// </summary>
        private void AddGroupsAndPlayers(TreeNode parentNode, OrbatGroup grp)
        {

            TreeNode nd = new TreeNode(grp.Name);
            nd.Tag = grp;
            nd.Checked = true;
            nd.ImageIndex = GetImageIndex(OrbatManager.Instance.GetColour(grp.Colour));
            nd.SelectedImageIndex = nd.ImageIndex;
            parentNode.Nodes.Add(nd);

            foreach (OrbatGroup childGroup in grp.ChildGroups.OrderBy(g => g.Name))
            {
                AddGroupsAndPlayers(nd, childGroup);
            }

            foreach (OrbatPlayer plyr in grp.Players.OrderBy(p => p.PuId))
            {
                // Label is callsign and PuId, with "*" appended when InstrumentationStatus is
                // false, e.g. "Alpha1 (1234)*".
                TreeNode plyrnd = new TreeNode(string.Format(
                    "{0} ({1}){2}", plyr.Callsign, plyr.PuId, plyr.InstrumentationStatus ? "" : "*"));
                plyrnd.Tag = plyr;
                // A checked player node means the player is not filtered; tv_AfterCheck keeps
                // Filtered the inverse of Checked.
                plyrnd.Checked = !plyr.Filtered;
                plyrnd.ImageIndex = GetImageIndex(OrbatManager.Instance.GetColour(plyr.Colour));
                plyrnd.SelectedImageIndex = plyrnd.ImageIndex;

                nd.Nodes.Add(plyrnd);
            }
        }

        /// <summary>
        /// Plans are derived from the control measures present, not from the plan list, so a plan
        /// with no measures gets no node.
        /// </summary>
        private void AddControlMeasurePlans(TreeNode parentNode)
        {

            TreeNode root = new TreeNode("Control Measures");
            parentNode.Nodes.Add(root);
            root.Checked = true;
            root.Tag = "Control Measures";

            List<PlanName> plans = new List<PlanName>();

            // One entry per distinct PlanId among the measures; the name comes from the first
            // PlanName with that Id.
            foreach (int id in OrbatManager.Instance.SituationalData.ControlMeasures.Data.Select(cm => cm.PlanId).Distinct())
            {
                PlanName pn = OrbatManager.Instance.SituationalData.PlanNames.Data.Where(x => x.Id == id).FirstOrDefault();
                // A measure whose plan is not known still gets a parent node, labelled
                // "Unidentified" with its plan id; IsSameNode matches such placeholders by Id
                // across rebuilds.
                if (pn == null)
                {
                    pn = new PlanName();
                    pn.Id = id;
                    pn.Name = "Unidentified";
                }
                plans.Add(pn);
            }

            // Plan nodes are sorted by name and labelled "Name (Id)", each holding its own
            // measures.
            foreach (PlanName plan in plans.OrderBy(p => p.Name))
            {
                TreeNode plannode = new TreeNode(String.Format("{0} ({1})", plan.Name, plan.Id));
                root.Nodes.Add(plannode);
                plannode.Tag = plan;
                plannode.Checked = true;

                AddControlMeasures(plannode, plan.Id);
            }
        }

        private void AddControlMeasures(TreeNode parentNode, int planId)
        {
            // filter and sort list and add in order

            List<ControlMeasure> filteredList = OrbatManager.Instance.SituationalData.ControlMeasures.Data.Where(cm => cm.PlanId == planId).OrderBy(cm => cm.Command).ToList();

            // Measures of this plan only, ordered by Command; the node is checked when the measure
            // is not filtered.
            foreach (var measure in filteredList)
            {
                TreeNode node = new TreeNode(GetMeasureName(measure));
                parentNode.Nodes.Add(node);
                node.Tag = measure;
                node.Checked = !measure.Filtered;
            }
        }

        /// <summary>
        /// Returns a friendly string name for the control measure depending on the 
        /// command type.
        /// </summary>
        /// <param name="cm">The Control Measure object to be converted.</param>
        /// <returns>A string containing a friendly display name.</returns>
        private string GetMeasureName(ControlMeasure cm)
        {
            // Starts from the command's name and appends the fields that apply to that shape; line
            // styles print as two hex digits with an "H" suffix, e.g. a LineType of 10 shows as
            // "0AH".
            string result = ControlMeasure.CommandName(cm.Command);
            string colourName = OrbatManager.Instance.GetColourName(cm.Colour);
            string fillcolourName = OrbatManager.Instance.GetColourName(cm.FillColour);

            switch (cm.Command)
            {
                case MeasureIdentifier.Polyline:
                case MeasureIdentifier.RoutePrimary:
                case MeasureIdentifier.RouteSecondary:
                    result = String.Format("{0}, Point Count {1}, Colour {2}, Style {3:X2}H, Width {4}",
                        result,
                        cm.PointCount,
                        colourName,
                        cm.LineType,
                        cm.LineWidth);
                    break;

                case MeasureIdentifier.Arc:
                    result = String.Format("{0}, Colour {1}, Style {2:X2}H, Width {3}, Start {4}, End {5}, Radius {6}, Show Radii {7}",
                            result,
                            colourName,
                            cm.LineType,
                            cm.LineWidth,
                            cm.Extension.StartAngle,
                            cm.Extension.EndAngle,
                            cm.Extension.Radius,
                            cm.Extension.ShowRadii
                        );
                    break;

                case MeasureIdentifier.Circle:
                    result = String.Format("{0}, Colour {1}, Style {2:X2}H, Width {3}, Fill Colour {4}, Radius {5}",
                        result,
                        colourName,
                        cm.LineType,
                        cm.LineWidth,
                        fillcolourName,
                        cm.Extension.Radius
                        );
                    break;

                case MeasureIdentifier.Star:
                case MeasureIdentifier.Ellipse:
                    result = String.Format("{0}, Colour {1}, Style {2:X2}H, Width {3}, Fill Colour {4}, Fill Type {5}, Major Axis {6}, Minor Axis {7}",
                            result,
                            colourName,
                            cm.LineType,
                            cm.LineWidth,
                            fillcolourName,
                            cm.FillType,
                            cm.Extension.MajorAxis,
                            cm.Extension.MinorAxis
                        );
                    break;

                case MeasureIdentifier.Polygon:
                    result = String.Format("{0}, Point Count {1}, Colour {2}, Style {3:X2}H, Width {4}, Fill Colour {5}, Fill Type {6}",
                        result,
                        cm.PointCount,
                        colourName,
                        cm.LineType,
                        cm.LineWidth,
                        fillcolourName,
                        cm.FillType);
                    break;

                case MeasureIdentifier.Rectangle:
                    result = String.Format("{0}, Colour {1}, Style {2:X2}H, Width {3}, Fill Colour {4}, Fill Type {5}",
                        result,
                        colourName,
                        cm.LineType,
                        cm.LineWidth,
                        fillcolourName,
                        cm.FillType);
                    break;

                case MeasureIdentifier.Symbol:
                    // For symbols the name and code come from the symbol library looked up with
                    // the measure's symbol value.
                    AwesSymbol sym = OrbatManager.Instance.SymbolLibrary.GetSymbol(cm.Extension.Symbol, false);
                    result = String.Format("{0}, Colour {1}, Width {2}, Rotation {3}, Code, {4}, Name {5}",
                        result,
                        colourName,
                        cm.LineWidth,
                        cm.Rotation,
                        sym.Code,
                        sym.Name);
                    break;

                case MeasureIdentifier.TextLabel:
                    result = String.Format("{0}, Colour {1}, Width {2}, Rotation {3}, Text \"{4}\"",
                        result,
                        colourName,
                        cm.LineWidth,
                        cm.Rotation,
                        cm.Extension.Text.Trim());
                    break;
                // Commands without a case are labelled with the command name alone.
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Groups obstacles under one node per force name, each holding that force's obstacles
        /// ordered by DisplayId.
        /// </summary>
        private void AddObstacles(TreeNode parentNode)
        {
            TreeNode root = new TreeNode("Obstacles & Minefields");
            parentNode.Nodes.Add(root);
            root.Checked = true;
            root.Tag = "Obstacles";

            // Distinct force names in name order taken from the obstacles themselves, so a force
            // only appears when it has at least one obstacle.
            var forces = OrbatManager.Instance.SituationalData.Obstacles.Data.OrderBy(o => o.ForceName).Select(o => o.ForceName).Distinct().ToList();

            foreach (var forceName in forces)
            {
                // Force names are compared ignoring case when collecting each force's obstacles.
                var filteredList = OrbatManager.Instance.SituationalData.Obstacles.Data.Where(o => o.ForceName.ToLower() == forceName.ToLower()).OrderBy(o => o.DisplayId);
                if (filteredList.Count() > 0)
                {
                    TreeNode forceNode = new TreeNode(forceName);
                    root.Nodes.Add(forceNode);
                    forceNode.Checked = true;
                    forceNode.Tag = forceNode.Text;

                    foreach (var obstacle in filteredList)
                    {
                        TreeNode node = new TreeNode(obstacle.DisplayId);
                        forceNode.Nodes.Add(node);
                        node.Tag = obstacle;
                        // Obstacles use Visible directly for the check state, where players and
                        // control measures use the inverse of Filtered.
                        node.Checked = obstacle.Visible;
                        node.ImageIndex = GetImageIndex(OrbatManager.Instance.GetColour(obstacle.ForceColour));
                        node.SelectedImageIndex = node.ImageIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Same force grouping as the obstacles, applied to indirect fire elements.
        /// </summary>
        private void AddIndirectFire(TreeNode parentNode)
        {
            TreeNode root = new TreeNode("Indirect Fire");
            parentNode.Nodes.Add(root);
            root.Checked = true;
            root.Tag = "IndirectFire";

            var forces = OrbatManager.Instance.SituationalData.IndirectFire.Data.OrderBy(o => o.ForceName).Select(o => o.ForceName).Distinct().ToList();
            foreach (var forceName in forces)
            {
                var filteredList = OrbatManager.Instance.SituationalData.IndirectFire.Data.Where(o => o.ForceName.ToLower() == forceName.ToLower()).OrderBy(o => o.DisplayId);
                if (filteredList.Count() > 0)
                {
                    TreeNode forceNode = new TreeNode(forceName);
                    root.Nodes.Add(forceNode);
                    forceNode.Checked = true;
                    forceNode.Tag = forceNode.Text;

                    foreach (var ifElem in filteredList)
                    {
                        // Label holds the display id followed by ordnance, area type and status.
                        TreeNode node = new TreeNode(String.Format("{0} Ordnance: {1} Type: {2}, Status: {3}", ifElem.DisplayId, ifElem.Ordnance, ifElem.AreaType, ifElem.Status));
                        forceNode.Nodes.Add(node);
                        node.Tag = ifElem;
                        // Checked means not filtered, matching how tv_AfterCheck writes the flag
                        // back.
                        node.Checked = !ifElem.Filtered;
                        node.ImageIndex = GetImageIndex(OrbatManager.Instance.GetColour(ifElem.ForceColour));
                        node.SelectedImageIndex = node.ImageIndex;
                    }
                }
            }
        }

        /// <summary>
        /// NBC missions are listed directly under their category in CloudId order, with no force
        /// level.
        /// </summary>
        private void AddNbcMissions(TreeNode parentNode)
        {
            TreeNode root = new TreeNode("NBC Missions");
            parentNode.Nodes.Add(root);
            root.Checked = true;
            root.Tag = "NBC";

            foreach (var mission in OrbatManager.Instance.SituationalData.NbcMissions.Data.OrderBy(o => o.CloudId))
            {
                // Label holds the cloud id, the agent and the status.
                TreeNode node = new TreeNode(String.Format("{0} Agent: {1} Status{2}", mission.CloudId, mission.Agent, mission.Status));
                root.Nodes.Add(node);
                node.Tag = mission;
                node.Checked = mission.Visible;
                node.ImageIndex = GetImageIndex(OrbatManager.Instance.GetColour(mission.Colour));
                node.SelectedImageIndex = node.ImageIndex;
            }
        }

        #endregion

        /// <summary>
        /// Zooms the map according to the selected node's Tag type and always redraws the vector
        /// image at the end, even when the node has no map extent.
        /// </summary>
        private void tv_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag is OrbatPlayer)
            {
                OrbatPlayer orbatPlayer = e.Node.Tag as OrbatPlayer;
                // Position comes from the peer tracker by PuId, not from the orbat player itself.
                TrackedPeerInfo peerInfo = TorvavanPeerTracker.Instance.GetPeer(orbatPlayer.PuId);

                // *** Zoom to the player ***

                if (peerInfo != null)
                {
                    // Falls back to the last known location when there is no current one; without
                    // either, no zoom happens.
                    Location location = peerInfo.Location ?? peerInfo.LastLocation;
                    if (location != null)
                    {
                        PrecisionPoint point = SphericalMercator.LatLonToProjection(location.Latitude, location.Longitude, true);
                        // A 2x2 unit box centred on the player's projected point.
                        RectangleF r = new RectangleF((float)point.X - 1.0F, (float)point.Y - 1.0F, 2.0F, 2.0F);
                        _mapSceneManager.ZoomToSmcRect(r, 1.0F);
                    }
                }
            }
            else if (e.Node.Tag is OrbatGroup)
            {
                // A group zooms to all its unfiltered players with a location, including those in
                // nested subgroups.
                OrbatGroup orbatGroup = e.Node.Tag as OrbatGroup;

                List<Location> playerLocations = new List<Location>();
                GetPlayerLocations(orbatGroup, playerLocations);

                // *** Zoom to the group ***

                Location topLeftLocation;
                Location bottomRightLocation;
                // GetBoundingLatLon returns false when no player had a location, which leads to
                // the message below instead of a zoom.
                if (GetBoundingLatLon(playerLocations, out topLeftLocation, out bottomRightLocation))
                {
                    PrecisionPoint topLeft = SphericalMercator.LatLonToProjection(topLeftLocation.Latitude, topLeftLocation.Longitude, true);
                    PrecisionPoint bottomRight = SphericalMercator.LatLonToProjection(bottomRightLocation.Latitude, bottomRightLocation.Longitude, true);

                    // Extent of the projected box; Abs makes it positive whichever way the
                    // projection orders the corners.
                    float width = Math.Abs((float)(bottomRight.X - topLeft.X));
                    float height = Math.Abs((float)(bottomRight.Y - topLeft.Y));

                    // The centre lies half the height below topLeft.Y, since the northern corner
                    // has the larger projected Y.
                    PointF center = new PointF((float)topLeft.X + width / 2.0F, (float)topLeft.Y - height / 2.0F);

                    // A single player or co-located players give zero size, so each side is raised
                    // to at least 1.
                    width = Math.Max(width, 1.0F);
                    height = Math.Max(height, 1.0F);

                    float size = Math.Max(height, width);

                    // A square reaching size units from the centre on every side; e.g. width 4 and
                    // height 2 give size 4 and an 8x8 box, leaving margin around the group.
                    RectangleF r = new RectangleF(center.X - size, center.Y - size, (size * 2.0F), (size * 2.0F));

                    _mapSceneManager.ZoomToSmcRect(r, 1.0F);
                }
                else
                {
                    // Shown when none of the group's players has a usable location.
                    MessageBox.Show("No location info available", orbatGroup.Name);
                }
            }
            else if (e.Node.Tag is PlanName)
            {
                // grab all the node's control measures and work out
                // the collective bounding box for all of them.

                PlanName plan = e.Node.Tag as PlanName;
                // The plan's zoom box is the union of the bounding rects of all measures with this
                // plan id.
                List<ControlMeasure> measures = OrbatManager.Instance.SituationalData.ControlMeasures.Data.Where(cm => cm.PlanId == plan.Id).ToList();
                // If the plan has no measures the loop never runs and rect stays the default empty
                // rectangle passed to GetZoomedRect.
                RectangleF rect = new RectangleF();
                bool first = true;
                foreach (ControlMeasure cm in measures)
                {
                    if (first)
                    {
                        rect = cm.GetBoundingRect();
                        first = false;
                    }
                    else
                    {
                        rect = RectangleF.Union(rect, cm.GetBoundingRect());
                    }
                }
                // Single measures, obstacles, fire elements and NBC missions below go through the
                // same GetZoomedRect padding as a plan.
                RectangleF fullRect = GetZoomedRect(rect);
                _mapSceneManager.ZoomToSmcRect(fullRect, 1);
            }
            else if (e.Node.Tag is ControlMeasure)
            {
                ControlMeasure measure = e.Node.Tag as ControlMeasure;
                RectangleF rect = GetZoomedRect(measure.GetBoundingRect());
                _mapSceneManager.ZoomToSmcRect(rect, 1);
            }
            else if (e.Node.Tag is Obstacle)
            {
                Obstacle obstacle = e.Node.Tag as Obstacle;
                RectangleF rect = GetZoomedRect(obstacle.GetBoundingRect());
                _mapSceneManager.ZoomToSmcRect(rect, 1);
            }
            else if (e.Node.Tag is IndirectFireElement)
            {
                IndirectFireElement ife = e.Node.Tag as IndirectFireElement;
                RectangleF rect = GetZoomedRect(ife.GetBoundingRect());
                _mapSceneManager.ZoomToSmcRect(rect, 1);
            }
            else if (e.Node.Tag is NbcMission)
            {
                NbcMission mission = e.Node.Tag as NbcMission;
                RectangleF rect = GetZoomedRect(mission.GetBoundingRect());
                _mapSceneManager.ZoomToSmcRect(rect, 1);
            }

            // Runs for every selection, including nodes that have no map item.
            _mapSceneManager.RedrawVectorImage();
        }

        /// <summary>
        /// Treats the rectangle's Top and Bottom as latitudes and its negated Left and Right as
        /// longitudes, projects both corners, and returns a box twice as wide and tall as the
        /// projected area.
        /// </summary>
        private RectangleF GetZoomedRect(RectangleF bnd)
        {
            // *** Convert the supplied Lat Lons to smc coordinates, then zoom out ***
            // *** a little more from the actual area requested.                   ***

            PrecisionPoint topleft = SphericalMercator.LatLonToProjection(bnd.Top, -bnd.Left, true);
            PrecisionPoint bottomright = SphericalMercator.LatLonToProjection(bnd.Bottom, -bnd.Right, true);

            // Sizes are clamped to at least 1, so a zero-size bound such as a single point still
            // gives a 2x2 box.
            float width = Math.Max(-(float)(bottomright.X - topleft.X), 1);
            float height = Math.Max((float)(bottomright.Y - topleft.Y), 1);

            // Starts half a width left of bottomright.X and half a height below topleft.Y, then
            // spans double size; e.g. width 4 and height 6 give an 8x12 box with 2 and 3 units of
            // margin on each side.
            return new RectangleF((float)bottomright.X - width / 2,
                (float)topleft.Y - height / 2, width * 2, height * 2);

        }

        /// <summary>
        /// Recurses into child groups first, then adds this group's own players, collecting into
        /// the shared list.
        /// </summary>
        private void GetPlayerLocations(OrbatGroup group, List<Location> locations)
        {
            foreach (OrbatGroup childGroup in group.ChildGroups)
            {
                GetPlayerLocations(childGroup, locations);
            }

            foreach (OrbatPlayer player in group.Players)
            {
                // Filtered players and players without a location are left out, so they never
                // widen the zoom box.
                if (!OrbatManager.Instance.IsPlayerFiltered(player) && player.Location != null)
                {
                    locations.Add(player.Location);
                }
            }
        }

        /// <summary>
        /// Finds the minimum and maximum latitude and longitude over the list; the return value
        /// says whether the list had any entries.
        /// </summary>
        private bool GetBoundingLatLon(List<Location> locations, out Location topLeft, out Location bottomRight)
        {
            // Starts min at the largest and max at the smallest possible values, so the first
            // location replaces all four.
            Location min = new Location(90.0, 180.0, 0.0F);
            Location max = new Location(-90.0, -180.0, 0.0F);
            bool found = false;

            foreach (Location location in locations)
            {
                found = true;
                if (min.Latitude > location.Latitude) min.Latitude = location.Latitude;
                if (min.Longitude > location.Longitude) min.Longitude = location.Longitude;
                if (max.Latitude < location.Latitude) max.Latitude = location.Latitude;
                if (max.Longitude < location.Longitude) max.Longitude = location.Longitude;
            }

            // Top-left pairs the largest latitude with the smallest longitude; e.g. points (10,20)
            // and (12,25) give top-left (12,20) and bottom-right (10,25).
            topLeft = new Location(max.Latitude, min.Longitude, 0.0F);
            bottomRight = new Location(min.Latitude, max.Longitude, 0.0F);
            return found;
        }

        /// <summary>
        /// Writes the new check state back to the tagged item, starts that category's save timer,
        /// and redraws the map.
        /// </summary>
        private void tv_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Players, control measures and fire elements store the inverse in Filtered, while
            // obstacles and NBC missions store the state in Visible; groups, plans and category
            // nodes change no data here.
            if (e.Node.Tag is OrbatPlayer)
            {
                (e.Node.Tag as OrbatPlayer).Filtered = !e.Node.Checked;
                InitiateSavePlayerFilters();
            }
            else if (e.Node.Tag is ControlMeasure)
            {
                (e.Node.Tag as ControlMeasure).Filtered = !e.Node.Checked;
                InitiateSaveControlMeasureFilters();
            }
            else if (e.Node.Tag is Obstacle)
            {
                (e.Node.Tag as Obstacle).Visible = e.Node.Checked;
                InitiateSaveObstacleFilters();
            }
            else if (e.Node.Tag is IndirectFireElement)
            {
                (e.Node.Tag as IndirectFireElement).Filtered = !e.Node.Checked;
                InitiateSaveIndirectFireFilters();
            }
            else if (e.Node.Tag is NbcMission)
            {
                (e.Node.Tag as NbcMission).Visible = e.Node.Checked;
                InitiateSaveNbcFilters();
            }

            // Redraws immediately and once more about a second later through DelayedRedraw.
            _mapSceneManager.RedrawVectorImage();
            DelayedRedraw();
        }

        /// <summary>
        /// Does nothing if a delayed redraw is already pending, so rapid check changes give one
        /// extra redraw.
        /// </summary>
        private void DelayedRedraw()
        {
            if (_redrawTimer.Enabled)
                return;

            _redrawTimer.Start();
        }

        /// <summary>
        /// Collapse updates the OutlookPanel size and raises HeightChanged but does not set this
        /// control's Height.
        /// </summary>
        private void tv_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            Size size = new System.Drawing.Size(Width, GetTreeHeight());
            RecalcuateOutlookPanelHeight(size.Height);

            if (HeightChanged != null)
                HeightChanged(this, new EventArgs<int>(size.Height));
        }

        /// <summary>
        /// Expand resizes the control, the OutlookPanel and raises HeightChanged.
        /// </summary>
        private void tv_AfterExpand(object sender, TreeViewEventArgs e)
        {
            // Ignored during a merge; Populate does one size update once the merge is finished.
            if (_suspendResize)
                return;
            Size size = new System.Drawing.Size(Width, GetTreeHeight());
            Height = size.Height;
            RecalcuateOutlookPanelHeight(size.Height);

            if (HeightChanged != null)
                HeightChanged(this, new EventArgs<int>(size.Height));
        }

        /// <summary>
        /// The OutlookPanel's minimum height becomes tree height plus its header plus the button,
        /// e.g. 200 + 25 + 23 = 248, and its height is set to that value.
        /// </summary>
        private void RecalcuateOutlookPanelHeight(int height)
        {

            OutlookPanel.MinimumSize = new Size(OutlookPanel.MinimumSize.Width,
                                                height + OutlookPanel.HeaderHeight + btnDisplayProps.Height);

            OutlookPanel.Height = OutlookPanel.MinimumSize.Height;
        }

        /// <summary>
        /// Walks from the last top-level node down through each last child while it is expanded, to
        /// reach the lowest visible node; needs at least one node in the tree.
        /// </summary>
        private int GetTreeHeight()
        {
            TreeNode node = tv.Nodes[tv.Nodes.Count - 1];
            while (node.IsExpanded) node = node.Nodes[node.Nodes.Count - 1];
            // Distance from the first node's top to that lowest node's bottom, plus 20 pixels;
            // e.g. top 0 and bottom 180 give 200.
            return node.Bounds.Bottom - tv.Nodes[0].Bounds.Top + 20;
        }

        /// <summary>
        /// Only right-clicks on player, obstacle and plan nodes open the menu; other nodes get
        /// none.
        /// </summary>
        private void tv_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (e.Node.Tag is OrbatPlayer)
                {
                    clickedPlayer = e.Node.Tag as OrbatPlayer;
                    _contextMenu.Tag = clickedPlayer;
                    _contextMenu.Show(tv, e.Location);
                }
                else if (e.Node.Tag is Obstacle)
                {
                    _contextMenu.Tag = e.Node.Tag;
                    _contextMenu.Show(tv, e.Location);
                }
                else if (e.Node.Tag is PlanName)
                {
                    _contextMenu.Tag = e.Node.Tag;
                    _contextMenu.Show(tv, e.Location);
                }
            }
        }

        /// <summary>
        /// Opens the display properties dialog modally and redraws the map once it closes.
        /// </summary>
        private void btnDisplayProps_Click(object sender, EventArgs e)
        {
            using (OrbatDisplayPropertiesForm f = new OrbatDisplayPropertiesForm(_mapSceneManager))
            {
                f.ShowDialog();
                _mapSceneManager.RedrawVectorImage();
            }
        }

        /// <summary>
        /// Starts the save countdown only if it is not already running, so the save happens a fixed
        /// time after the first change.
        /// </summary>
        private void InitiateSavePlayerFilters()
        {
            if (_playerFilterTimer.Enabled) return;
            _playerFilterTimer.Start();
        }

        private void InitiateSaveObstacleFilters()
        {
            if (_obsFilterTimer.Enabled) return;
            _obsFilterTimer.Start();
        }

        private void InitiateSaveControlMeasureFilters()
        {
            if (_cmFilterTimer.Enabled) return;
            _cmFilterTimer.Start();
        }

        private void InitiateSaveIndirectFireFilters()
        {
            if (_ifFilterTimer.Enabled) return;
            _ifFilterTimer.Start();
        }

        private void InitiateSaveNbcFilters()
        {
            if (_nbcFilterTimer.Enabled) return;
            _nbcFilterTimer.Start();
        }
    }

}
