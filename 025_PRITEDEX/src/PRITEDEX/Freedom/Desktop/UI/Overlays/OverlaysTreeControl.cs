using System;
using System.Linq;
using System.Windows.Forms;
using Garvelin.Common;
using Garvelin.Desktop.MapEngine.NewEngine;
using Garvelin.KML;

namespace PRITEDEX.Freedom.Desktop.UI.Overlays
{
    /// <summary>
    /// The custom overlays (the KML layers installed with the subscriptions), one ticked row each.
    /// Unticking a layer disables it on the map (and the choice is kept); ticking enables it
    /// again.
    /// </summary>
    public class OverlaysTreeControl : UserControl
    {
        private const int RowHeight = 20;

        private readonly MapEngine _mapEngine;
        private readonly TreeView _tree;
        private bool _populating;

        /// <summary>
        /// Raised with the height the tree needs for its rows.
        /// </summary>
        public event EventHandler<EventArgs<int>> HeightChanged;

        public OverlaysTreeControl(MapEngine mapEngine)
        {
            _mapEngine = mapEngine;
            _tree = new TreeView { Dock = DockStyle.Fill, CheckBoxes = true, ShowLines = false, ShowRootLines = false, ItemHeight = RowHeight, BorderStyle = BorderStyle.None };
            _tree.AfterCheck += Tree_AfterCheck;
            Controls.Add(_tree);
            Populate();
        }

        /// <summary>
        /// Lists the installed layers again.
        /// </summary>
        public void Populate()
        {
            _populating = true;
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            foreach (var kmlFile in KmlManager.Instance.RootKmlFiles
                .Where(k => !string.IsNullOrEmpty(k.Path) && !KmlFile.ShouldBeHiddenFromLayersToggle(k.Path))
                .OrderBy(k => System.IO.Path.GetFileNameWithoutExtension(k.Path)))
            {
                _tree.Nodes.Add(new TreeNode(System.IO.Path.GetFileNameWithoutExtension(kmlFile.Path)) { Tag = kmlFile, Checked = !kmlFile.IsDisabled });
            }
            _tree.EndUpdate();
            _populating = false;
            RaiseHeightChanged();
        }

        private void Tree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (_populating || !(e.Node.Tag is KmlFile kmlFile))
            {
                return;
            }

            kmlFile.IsDisabled = !e.Node.Checked;
            _mapEngine.RedrawVectorImage();
        }

        private void RaiseHeightChanged()
        {
            HeightChanged?.Invoke(this, new EventArgs<int>(_tree.Nodes.Count * RowHeight + 4));
        }
    }
}
