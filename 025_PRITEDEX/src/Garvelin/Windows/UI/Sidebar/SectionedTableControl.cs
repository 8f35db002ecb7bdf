using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Garvelin.Common;
using PRITEDEX.Freedom.Domain;

namespace Garvelin.Windows.UI.Sidebar
{
    /// <summary>
    /// Flight logs in titled sections, one row each with a tick that shows the log on the map.
    /// The row's menu gives the log's details, and exports or deletes the selected logs. The
    /// control grows to fit its rows.
    /// </summary>
    public class SectionedTableControl : UserControl
    {
        private const int RowHeight = 20;

        private readonly TreeView _tree;
        private readonly ContextMenuStrip _menu;
        private bool _populating;

        public event EventHandler<EventArgs<FlightLog>> FlightlogSelected;
        public event EventHandler<EventArgs<FlightLog>> FlightlogDeselected;
        public event EventHandler<EventArgs<FlightLog>> FlightlogInfoSelected;
        public event EventHandler<EventArgs<List<FlightLog>>> FlightlogDeleteSelected;
        public event EventHandler<EventArgs<List<FlightLog>>> FlightlogExportSelected;

        public SectionedTableControl()
        {
            _tree = new TreeView { Dock = DockStyle.Fill, CheckBoxes = true, ItemHeight = RowHeight, BorderStyle = BorderStyle.None, Scrollable = false };
            _tree.AfterCheck += Tree_AfterCheck;
            _tree.NodeMouseClick += (s, e) => _tree.SelectedNode = e.Node;

            _menu = new ContextMenuStrip();
            _menu.Items.Add("Details...", null, (s, e) => RaiseForSelected(FlightlogInfoSelected));
            _menu.Items.Add("Export...", null, (s, e) => RaiseForChecked(FlightlogExportSelected));
            _menu.Items.Add("Delete", null, (s, e) => RaiseForChecked(FlightlogDeleteSelected));
            _tree.ContextMenuStrip = _menu;

            Controls.Add(_tree);
            Height = RowHeight;
        }

        public void Clear()
        {
            _tree.Nodes.Clear();
            Height = RowHeight;
        }

        /// <summary>
        /// Adds a section, expanded, with a row for each of its logs.
        /// </summary>
        public void AddSection(SectionTableEntry section)
        {
            _populating = true;
            var sectionNode = _tree.Nodes.Add(section.Title);
            foreach (var log in section.Entries)
            {
                sectionNode.Nodes.Add(new TreeNode(string.Format("{0:dd MMM HH:mm}  {1}", log.StartDate, log.Name)) { Tag = log });
            }
            sectionNode.Expand();
            _populating = false;

            int rows = _tree.Nodes.Cast<TreeNode>().Sum(n => 1 + n.Nodes.Count);
            Height = rows * RowHeight + 4;
        }

        private void Tree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (_populating)
            {
                return;
            }

            if (e.Node.Tag is FlightLog log)
            {
                (e.Node.Checked ? FlightlogSelected : FlightlogDeselected)?.Invoke(this, new EventArgs<FlightLog>(log));
            }
            else if (e.Action != TreeViewAction.Unknown)
            {
                // Ticking a section ticks each of its logs.
                foreach (TreeNode child in e.Node.Nodes)
                {
                    child.Checked = e.Node.Checked;
                }
            }
        }

        private void RaiseForSelected(EventHandler<EventArgs<FlightLog>> handler)
        {
            if (_tree.SelectedNode?.Tag is FlightLog log)
            {
                handler?.Invoke(this, new EventArgs<FlightLog>(log));
            }
        }

        /// <summary>
        /// The ticked logs, or the log the menu was opened on when none is ticked.
        /// </summary>
        private void RaiseForChecked(EventHandler<EventArgs<List<FlightLog>>> handler)
        {
            var logs = _tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>())
                .Where(n => n.Checked).Select(n => (FlightLog)n.Tag).ToList();
            if (logs.Count == 0 && _tree.SelectedNode?.Tag is FlightLog log)
            {
                logs.Add(log);
            }

            if (logs.Count > 0)
            {
                handler?.Invoke(this, new EventArgs<List<FlightLog>>(logs));
            }
        }
    }
}
