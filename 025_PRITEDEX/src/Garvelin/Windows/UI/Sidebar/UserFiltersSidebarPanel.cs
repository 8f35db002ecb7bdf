/*
 * Shows one grid row per tracked peer, sorted by AliasOrUsername, with two tick boxes. Show is
 * backed by UserTrackingFilter and Label by UserTrackingLabelFilter. Each row keeps the peer's id
 * in its Tag, and Grid_CellValueChanged writes a changed tick to the matching filter and then
 * refreshes the map's dynamic layer. Populate runs at construction and on Refresh, and it sets
 * _populating so that the handler ignores changes made while the rows are rebuilt.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Garvelin.Core;
using PRITEDEX.Freedom.Desktop.UI.UserControls;

namespace Garvelin.Windows.UI.Sidebar
{
    using MapEngine = Garvelin.Desktop.MapEngine.NewEngine.MapEngine;

    /// <summary>
    /// The users of the exercise feed (ADSA users) with two ticks each: whether the user is shown
    /// on the map and whether his label is. Refresh reads the peer list again.
    /// </summary>
    public class UserFiltersSidebarPanel : UserControl
    {
        private readonly MapEngine _mapEngine;
        private readonly DataGridView _grid;
        /// <summary>
        /// While this is true, cell changes are treated as loading rather than user edits and are
        /// not written to the filters.
        /// </summary>
        private bool _populating;

        public UserFiltersSidebarPanel(MapEngine mapEngine)
        {
            _mapEngine = mapEngine;
            MinimumSize = new System.Drawing.Size(250, 150);

            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = System.Drawing.SystemColors.Window
            };
            // The user column is read-only, so only the two tick columns reach the change handler.
            _grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "User", HeaderText = "User", ReadOnly = true, FillWeight = 60 });
            _grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Show", HeaderText = "Show", FillWeight = 20 });
            _grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Label", HeaderText = "Label", FillWeight = 20 });
            // Committing on every dirty change makes CellValueChanged fire as soon as a box is
            // clicked, rather than only when the cell loses focus.
            _grid.CurrentCellDirtyStateChanged += (s, e) => _grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            _grid.CellValueChanged += Grid_CellValueChanged;

            var refresh = new Button { Text = "Refresh", Dock = DockStyle.Bottom };
            refresh.Click += (s, e) => Populate();
            Controls.Add(_grid);
            Controls.Add(refresh);
            Populate();
        }

        public OutlookPanel OutlookPanel { get; set; }

        private void Populate()
        {
            _populating = true;
            // Rows are rebuilt from a fresh snapshot, so peers that joined or left since the last
            // refresh appear or drop out.
            _grid.Rows.Clear();
            foreach (var peer in PeerTracker.Instance.GetSnapshot().OrderBy(p => p.AliasOrUsername))
            {
                int row = _grid.Rows.Add(peer.AliasWithUsername, UserTrackingFilter.Instance.GetFilter(peer.Id), UserTrackingLabelFilter.Instance.GetFilter(peer.Id));
                // The row keeps the peer's id, which the handler reads back to find which user a
                // tick belongs to.
                _grid.Rows[row].Tag = peer.Id;
            }
            _populating = false;
        }

        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index is the header row, which holds no user.
            if (_populating || e.RowIndex < 0)
            {
                return;
            }

            int userId = (int)_grid.Rows[e.RowIndex].Tag;
            // The cast holds because only the tick columns, which hold bool values, can be edited.
            bool value = (bool)_grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            // The column's Name decides which filter is written; a change in any other column only
            // refreshes the map.
            if (_grid.Columns[e.ColumnIndex].Name == "Show")
            {
                UserTrackingFilter.Instance.SetFilter(userId, value);
            }
            else if (_grid.Columns[e.ColumnIndex].Name == "Label")
            {
                UserTrackingLabelFilter.Instance.SetFilter(userId, value);
            }
            // The dynamic layer is refreshed after every user edit so the map shows the new filter
            // state.
            _mapEngine.RefreshDynamicLayer();
        }
    }
}
