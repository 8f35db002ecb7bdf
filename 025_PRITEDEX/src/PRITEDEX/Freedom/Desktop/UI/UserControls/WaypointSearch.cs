/*
 * Provides a search box and a results grid for picking a waypoint, with the search itself
 * delegated to a SearchPresenter that `Setup` creates. Each keystroke asks the presenter to
 * search, and the presenter hands the rows back through `Results` or `SearchResults`, which bind
 * them to the grid and fill the detail box. Clicking a row's button cell raises RouteToWaypoint,
 * AppendWaypoint or ViewWaypoint with a null sender and empty args, so handlers read
 * `SelectedWaypoint` or `SelectedResult` instead. `IsSelectionMode` switches details between the
 * docked text box and a tooltip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using PRITEDEX.Freedom.Presentation;
using PRITEDEX.Freedom.Presentation.Classes;
using PRITEDEX.Freedom.Service;
using Garvelin.Components.Common;
using Garvelin.Desktop.Controls;
using Garvelin.KML;
using Garvelin.RoutePlan;
using Garvelin.RoutePlan.Search;
using Garvelin.Windows.UI.UserControls;
using SearchResult = Garvelin.RoutePlan.Search.SearchResult;

namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
    public class WaypointSearch : UserControl, IWaypointSearchView
    {
        /// <summary>
        /// Null until `Setup` runs, and text changes, hover details and disposal all dereference
        /// it, so `Setup` must be called before the user can type.
        /// </summary>
        SearchPresenter _presenter;

        public WaypointSearch()
        {
            InitializeComponent();
            // Set after InitializeComponent because the designer code assigns the Window system
            // color, which would otherwise replace the theme color.
            _dgvResults.BackgroundColor = GarvelinTheme.Control;
        }

        public event System.EventHandler WaypointSelected;
        public event System.EventHandler ViewWaypoint;
        public event System.EventHandler RouteToWaypoint;
        public event System.EventHandler AppendWaypoint;

        public string SearchText
        {
            get { return _txtSearch.Text; }
        }

        public Waypoint SelectedWaypoint
        {
            get 
            {
                // MultiSelect is off, so at most one row is selected; rows are bound to
                // SearchResult items or, after Results, to waypoints.
                if (_dgvResults.SelectedRows.Count > 0)
                {
                    // Items of any other type make both casts fail and the property returns null.
                    object item = _dgvResults.SelectedRows[0].DataBoundItem;
                    SearchResult searchResult = item as SearchResult;
                    return searchResult != null ? searchResult.GetWaypoint() : item as Waypoint;
                }

                return null;
            }
        }

        public SearchResult SelectedResult
        {
            get
            {
                if (_dgvResults.SelectedRows.Count > 0)
                {
                    return _dgvResults.SelectedRows[0].DataBoundItem as SearchResult;
                }

                return null;
            }
        }

        /// <summary>
        /// Starts true, so details go to the docked text box until a host turns selection mode off.
        /// </summary>
        bool _isSelectionMode = true;
        public void Setup(SearchableItem itemFilter, PointOfInterestManager pointOfInterestManager)
        {
            _presenter = new SearchPresenter(this, itemFilter, pointOfInterestManager, KmlManager.Instance);
            // Wraps OnDispose in a component added to the container, so the presenter is disposed
            // when Dispose(true) disposes the container.
            components.Add(new DisposeHelper(OnDispose));
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Forwards focus to the search box so the host can focus the control and the user can
            // start typing at once.
            this._txtSearch.Focus();
        }

        void OnDispose(bool disposing)
        {
            _presenter.Dispose();
        }

        private void _txtSearch_TextChanged_1(object sender, EventArgs e)
        {
            // Runs on every text change, so typing "abc" triggers three searches, each reading
            // SearchText for the current text.
            _presenter.Search();
        }

        public void Results(WaypointCollection result)
        {
            // Invoke runs the body synchronously on the thread that owns the control's handle,
            // which binding and setting text require.
            Invoke(new Action(() =>
                {
                    _srcWaypointResults.DataSource = result;
                    // The grid is bound to _srcSearchResults, so this assignment is the one that
                    // fills the visible rows.
                    _srcSearchResults.DataSource = result;
                    // Exactly one match counts as a selection: one row raises WaypointSelected,
                    // while zero or two rows raise nothing.
                    if (result != null && result.Count == 1)
                    {
                        if (WaypointSelected != null)
                        {
                            WaypointSelected(null, EventArgs.Empty);
                        }
                    }

                    // Reads the grid's selected row after rebinding, so the detail text follows
                    // whichever row the grid now has selected.
                    if (SelectedWaypoint != null)
                    {
                        this._txtDetail.Text = _presenter.GetDetails(SelectedWaypoint);
                    }
                }
            ));
        }

        public void SearchResults(System.Collections.Generic.List<SearchResult> result)
        {
            Invoke(new Action(() =>
            {
                _srcWaypointResults.DataSource = result;
                _srcSearchResults.DataSource = result;
                if (result != null && result.Count == 1)
                {
                    if (WaypointSelected != null)
                    {
                        WaypointSelected(null, EventArgs.Empty);
                    }
                }

                if (SelectedResult != null)
                {
                    this._txtDetail.Text = _presenter.GetDetails(SelectedResult);
                }
            }
            ));
        }

        public void WaypointDetails(string details)
        {
        }

        /// <summary>
        /// In selection mode, details appear in the docked text box; otherwise that box is hidden
        /// and hovering a name or type cell shows the details as a tooltip.
        /// </summary>
        public bool IsSelectionMode
        {
            get { return _isSelectionMode; }
            set
            {
                _isSelectionMode = value;
                _txtDetail.Visible = value;
            }
        }

        private void _dgvResults_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (WaypointSelected != null)
            {
                WaypointSelected(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// InitializeComponent wires this handler to the grid's CellClick, so it runs on a click
        /// rather than on hover.
        /// </summary>
        private void _dgvResults_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            // A row index of -1 is the header row, which has no bound item and is skipped.
            if (e.RowIndex >= 0)
            {
                // Columns 0 and 1 are the name and type columns, which only show details; higher
                // indexes are the button columns.
                if (e.ColumnIndex <= 1)
                {
                    if (!_isSelectionMode)
                    {
                        this._toolDetails.Hide(this);
                        // Hides any current tip, then shows the row's details at the control's
                        // right edge (x = Width, y = 0).
                        _toolDetails.Show(_presenter.GetDetails(_dgvResults.Rows[e.RowIndex].DataBoundItem as SearchResult), this, Width, 0);
                    }
                }
                else if (_dgvResults.Columns[e.ColumnIndex].GetType().Equals(typeof(DataGridViewImageButtonRouteToColumn))
                    || _dgvResults.Columns[e.ColumnIndex].GetType().Equals(typeof(DataGridViewImageButtonRouteAppendColumn))
                    || _dgvResults.Columns[e.ColumnIndex].GetType().Equals(typeof(DataGridViewImageButtonShowColumn)))
                {
                    DataGridViewImageButtonCell cell = (DataGridViewImageButtonCell)_dgvResults.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    // The cell's type picks the event, and subscribers find the row through the
                    // current selection, not through e.RowIndex.
                    if (cell is DataGridViewRouteToButton)
                    {
                        if (RouteToWaypoint != null)
                        {
                            RouteToWaypoint(null, EventArgs.Empty);
                        }
                    }
                    else if (cell is DataGridViewRouteAppendButton)
                    {
                        if (AppendWaypoint != null)
                        {
                            AppendWaypoint(null, EventArgs.Empty);
                        }
                    }
                    else if (cell is DataGridViewShowButton)
                    {
                        if (ViewWaypoint != null)
                        {
                            ViewWaypoint(null, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        private void _dgvResults_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex == this._colType.Index)
            {
                // Replaces the raw ItemType value with its display text from VocabularyService.
                e.Value = VocabularyService.Instance.GetEnumText(e.Value, false);
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // Without this, a tooltip shown with ShowAlways could stay on screen after focus moves
            // elsewhere.
            this._toolDetails.Hide(this);
        }

        /// <summary>
        /// These three properties let a host hide button columns it does not handle, so their
        /// events never fire.
        /// </summary>
        public bool ShowRouteToColumn
        {
            get { return _colRouteTo.Visible; }
            set { _colRouteTo.Visible = value; }
        }

        public bool ShowAppendRouteColumn
        {
            get { return _colRouteAppend.Visible; }
            set { _colRouteAppend.Visible = value; }
        }

        public bool ShowViewOnMapColumn
        {
            get { return _colView.Visible; }
            set { _colView.Visible = value; }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaypointSearch));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            this._toolDetails = new System.Windows.Forms.ToolTip(this.components);
            this._splitter = new System.Windows.Forms.Splitter();
            this._dgvResults = new Garvelin.Desktop.Controls.GarvelinDataGridView();
            this._srcSearchResults = new System.Windows.Forms.BindingSource(this.components);
            this._srcWaypointResults = new System.Windows.Forms.BindingSource(this.components);
            this._txtDetail = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._txtSearch = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colRouteTo = new Garvelin.Windows.UI.UserControls.DataGridViewImageButtonRouteToColumn();
            this._colRouteAppend = new Garvelin.Windows.UI.UserControls.DataGridViewImageButtonRouteAppendColumn();
            this._colView = new Garvelin.Windows.UI.UserControls.DataGridViewImageButtonShowColumn();
            ((System.ComponentModel.ISupportInitialize)(this._dgvResults)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._srcSearchResults)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._srcWaypointResults)).BeginInit();
            this.SuspendLayout();
            // 
            // _toolDetails
            // 
            this._toolDetails.ShowAlways = true;
            // 
            // _splitter
            // 
            this._splitter.Dock = System.Windows.Forms.DockStyle.Top;
            this._splitter.Location = new System.Drawing.Point(3, 112);
            this._splitter.Name = "_splitter";
            this._splitter.Size = new System.Drawing.Size(225, 3);
            this._splitter.TabIndex = 5;
            this._splitter.TabStop = false;
            // 
            // _dgvResults
            // 
            this._dgvResults.AllowUserToAddRows = false;
            this._dgvResults.AllowUserToDeleteRows = false;
            this._dgvResults.AllowUserToResizeColumns = false;
            this._dgvResults.AllowUserToResizeRows = false;
            this._dgvResults.AutoGenerateColumns = false;
            this._dgvResults.BackgroundColor = System.Drawing.SystemColors.Window;
            this._dgvResults.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_dgvResults.BackgroundImage")));
            this._dgvResults.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._dgvResults.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this._dgvResults.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._dgvResults.ColumnHeadersVisible = false;
            this._dgvResults.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._colName,
            this._colType,
            this._colRouteTo,
            this._colRouteAppend,
            this._colView});
            this._dgvResults.DataSource = this._srcSearchResults;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle6.BackColor = System.Drawing.Color.Transparent;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(145)))), ((int)(((byte)(177)))), ((int)(((byte)(223)))));
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this._dgvResults.DefaultCellStyle = dataGridViewCellStyle6;
            this._dgvResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this._dgvResults.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._dgvResults.Location = new System.Drawing.Point(3, 115);
            this._dgvResults.MultiSelect = false;
            this._dgvResults.Name = "_dgvResults";
            this._dgvResults.ReadOnly = true;
            this._dgvResults.RowHeadersVisible = false;
            this._dgvResults.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle7.BackColor = System.Drawing.Color.Transparent;
            dataGridViewCellStyle7.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle7.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(145)))), ((int)(((byte)(177)))), ((int)(((byte)(223)))));
            dataGridViewCellStyle7.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            this._dgvResults.RowsDefaultCellStyle = dataGridViewCellStyle7;
            this._dgvResults.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._dgvResults.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._dgvResults.Size = new System.Drawing.Size(225, 156);
            this._dgvResults.TabIndex = 3;
            this._dgvResults.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this._dgvResults_CellMouseEnter);
            this._dgvResults.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this._dgvResults_CellDoubleClick);
            this._dgvResults.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this._dgvResults_CellFormatting);
            // 
            // _srcSearchResults
            // 
            this._srcSearchResults.DataSource = typeof(Garvelin.RoutePlan.Search.SearchResult);
            // 
            // _srcWaypointResults
            // 
            this._srcWaypointResults.DataSource = typeof(Garvelin.Components.Common.IWaypoint);
            // 
            // _txtDetail
            // 
            this._txtDetail.AcceptsReturn = true;
            this._txtDetail.AcceptsTab = true;
            this._txtDetail.AllowedCharactersRegex = null;
            this._txtDetail.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(235)))));
            this._txtDetail.Dock = System.Windows.Forms.DockStyle.Top;
            this._txtDetail.FontOverride = false;
            this._txtDetail.HasError = false;
            this._txtDetail.IsHtmlVisible = true;
            this._txtDetail.Location = new System.Drawing.Point(3, 23);
            this._txtDetail.Multiline = true;
            this._txtDetail.Name = "_txtDetail";
            this._txtDetail.ReadOnly = true;
            this._txtDetail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._txtDetail.Size = new System.Drawing.Size(225, 89);
            this._txtDetail.TabIndex = 2;
            this._txtDetail.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _txtSearch
            // 
            this._txtSearch.AllowedCharactersRegex = null;
            this._txtSearch.BackColor = System.Drawing.Color.White;
            this._txtSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this._txtSearch.FontOverride = false;
            this._txtSearch.HasError = false;
            this._txtSearch.IsHtmlVisible = true;
            this._txtSearch.Location = new System.Drawing.Point(3, 3);
            this._txtSearch.Name = "_txtSearch";
            this._txtSearch.Size = new System.Drawing.Size(225, 20);
            this._txtSearch.TabIndex = 0;
            this._txtSearch.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this._txtSearch.TextChanged += new System.EventHandler(this._txtSearch_TextChanged_1);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.DataPropertyName = "ResultType";
            this.dataGridViewTextBoxColumn1.HeaderText = "ResultType";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // 
            // _colName
            // 
            this._colName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._colName.DataPropertyName = "Name";
            this._colName.HeaderText = "Name";
            this._colName.Name = "_colName";
            this._colName.ReadOnly = true;
            // 
            // _colType
            // 
            this._colType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._colType.DataPropertyName = "ItemType";
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this._colType.DefaultCellStyle = dataGridViewCellStyle8;
            this._colType.HeaderText = "ResultType";
            this._colType.Name = "_colType";
            this._colType.ReadOnly = true;
            this._colType.Width = 5;
            // 
            // _colRouteTo
            // 
            this._colRouteTo.FillWeight = 24F;
            this._colRouteTo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._colRouteTo.HeaderText = "Rte";
            this._colRouteTo.Name = "_colRouteTo";
            this._colRouteTo.ReadOnly = true;
            this._colRouteTo.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this._colRouteTo.Width = 22;
            // 
            // _colRouteAppend
            // 
            this._colRouteAppend.FillWeight = 24F;
            this._colRouteAppend.HeaderText = "Append";
            this._colRouteAppend.Name = "_colRouteAppend";
            this._colRouteAppend.ReadOnly = true;
            this._colRouteAppend.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this._colRouteAppend.Width = 22;
            // 
            // _colView
            // 
            this._colView.FillWeight = 24F;
            this._colView.HeaderText = "View";
            this._colView.Name = "_colView";
            this._colView.ReadOnly = true;
            this._colView.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this._colView.ToolTipText = "View On Map";
            this._colView.Width = 22;
            // 
            // WaypointSearch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._dgvResults);
            this.Controls.Add(this._splitter);
            this.Controls.Add(this._txtDetail);
            this.Controls.Add(this._txtSearch);
            this.Name = "WaypointSearch";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(231, 274);
            ((System.ComponentModel.ISupportInitialize)(this._dgvResults)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._srcSearchResults)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._srcWaypointResults)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        #region Controls

        private System.ComponentModel.IContainer components;
        private ToolTip _toolDetails;
        private GarvelinDataGridView _dgvResults;
        private GarvelinTextBox _txtDetail;
        private GarvelinTextBox _txtSearch;
        private Splitter _splitter;
        private BindingSource _srcSearchResults;
        private BindingSource _srcWaypointResults;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn _colName;
        private DataGridViewTextBoxColumn _colType;
        private DataGridViewImageButtonRouteToColumn _colRouteTo;
        private DataGridViewImageButtonRouteAppendColumn _colRouteAppend;
        private DataGridViewImageButtonShowColumn _colView;
     
        #endregion
    }
}
