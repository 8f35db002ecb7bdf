using System;
using System.Linq;
using System.Windows.Forms;
using Garvelin.Common;
using Garvelin.Core;
using PRITEDEX.Freedom.Desktop.UI.UserControls;

namespace Garvelin.Windows.UI.Sidebar
{
    using MapEngine = Garvelin.Desktop.MapEngine.NewEngine.MapEngine;

    /// <summary>
    /// The users connected to the live position feed, one ticked row each: unticking a user hides
    /// him from the map (the user tracking filter); double-clicking centres the map on him. The
    /// list follows the peer tracker as peers join and leave.
    /// </summary>
    public class ConnectedUsersTreeControl : UserControl
    {
        private const int RowHeight = 20;

        private readonly MapEngine _mapEngine;
        private readonly TreeView _tree;
        private bool _populating;

        /// <summary>
        /// Raised with the height the list needs for its rows.
        /// </summary>
        public event EventHandler<EventArgs<int>> HeightChanged;

        public ConnectedUsersTreeControl(MapEngine mapEngine)
        {
            _mapEngine = mapEngine;
            _tree = new TreeView { Dock = DockStyle.Fill, CheckBoxes = true, ShowLines = false, ShowRootLines = false, ItemHeight = RowHeight, BorderStyle = BorderStyle.None };
            _tree.AfterCheck += Tree_AfterCheck;
            _tree.NodeMouseDoubleClick += Tree_NodeMouseDoubleClick;
            Controls.Add(_tree);

            PeerTracker.Instance.PeerWasAdded += PeerTracker_Changed;
            PeerTracker.Instance.PeerWasRemoved += PeerTracker_Changed;
            PeerTracker.Instance.PeerAliasChanged += PeerTracker_Changed;
        }

        public OutlookPanel OutlookPanel { get; set; }

        /// <summary>
        /// The list is filled once the control has its window, so that the peers the tracker got
        /// before then (whose changes could not be invoked here) are in it.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Populate();
        }

        /// <summary>
        /// Lists the connected users by name, ticked unless the user tracking filter hides them.
        /// </summary>
        private void Populate()
        {
            _populating = true;
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            foreach (var peer in PeerTracker.Instance.GetSnapshot().Where(p => !p.IsDead).OrderBy(p => p.AliasOrUsername))
            {
                var node = _tree.Nodes.Add(peer.Id.ToString(), peer.AliasWithUsername);
                node.Tag = peer;
                node.Checked = UserTrackingFilter.Instance.GetFilter(peer.Id);
            }
            _tree.EndUpdate();
            _populating = false;

            HeightChanged?.Invoke(this, new EventArgs<int>(_tree.Nodes.Count * RowHeight + 4));
        }

        private void PeerTracker_Changed(object sender, EventArgs<TrackedPeerInfo> e)
        {
            if (IsHandleCreated)
            {
                BeginInvoke((MethodInvoker)Populate);
            }
        }

        private void Tree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (_populating || !(e.Node.Tag is TrackedPeerInfo peer))
            {
                return;
            }

            UserTrackingFilter.Instance.SetFilter(peer.Id, e.Node.Checked);
            _mapEngine.RefreshDynamicLayer();
        }

        private void Tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            var peer = e.Node.Tag as TrackedPeerInfo;
            var location = peer?.Location ?? peer?.LastLocation;
            if (location != null)
            {
                _mapEngine.CentreOnLocation(location);
                _mapEngine.RefreshDynamicLayer();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PeerTracker.Instance.PeerWasAdded -= PeerTracker_Changed;
                PeerTracker.Instance.PeerWasRemoved -= PeerTracker_Changed;
                PeerTracker.Instance.PeerAliasChanged -= PeerTracker_Changed;
            }
            base.Dispose(disposing);
        }
    }
}
