namespace PRITEDEX.Freedom.Desktop.UI
{
    partial class RouteSidebarPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PRITEDEX.Freedom.Desktop.UI.RouteSidebarPanel));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle20 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle21 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle22 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle23 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle24 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle25 = new System.Windows.Forms.DataGridViewCellStyle();
            this._mnuEditRoute = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._mnuInsertWaypoint = new System.Windows.Forms.ToolStripMenuItem();
            this._menuMoveWaypointUp = new System.Windows.Forms.ToolStripMenuItem();
            this._mnuMoveWaypointDown = new System.Windows.Forms.ToolStripMenuItem();
            this._mnuDeleteWaypoint = new System.Windows.Forms.ToolStripMenuItem();
            this._mnuReverseRoute = new System.Windows.Forms.ToolStripMenuItem();
            this._mnuClearRoute = new System.Windows.Forms.ToolStripMenuItem();
            this._mnuFlightLogs = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.flightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToGPXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteFlightLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._dgvRouteWaypoints = new Garvelin.Desktop.Controls.GarvelinDataGridView();
            this._colWaypointNameOf = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colWaypointDistance = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colWaypointBearing = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._srcRouteWaypoints = new System.Windows.Forms.BindingSource(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._showRouteBriefiningToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._mnuEditRoute.SuspendLayout();
            this._mnuFlightLogs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dgvRouteWaypoints)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._srcRouteWaypoints)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _mnuEditRoute
            // 
            this._mnuEditRoute.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._mnuInsertWaypoint,
            this._menuMoveWaypointUp,
            this._mnuMoveWaypointDown,
            this._mnuDeleteWaypoint,
            this._mnuReverseRoute,
            this._mnuClearRoute});
            this._mnuEditRoute.Name = "_mnuEditRoute";
            this._mnuEditRoute.Size = new System.Drawing.Size(151, 136);
            this._mnuEditRoute.Opening += new System.ComponentModel.CancelEventHandler(this._mnuEditRoute_Opening);
            // 
            // _mnuInsertWaypoint
            // 
            this._mnuInsertWaypoint.Name = "_mnuInsertWaypoint";
            this._mnuInsertWaypoint.Size = new System.Drawing.Size(150, 22);
            this._mnuInsertWaypoint.Text = "Inserty";
            this._mnuInsertWaypoint.Click += new System.EventHandler(this._mnuInsertWaypoint_Click);
            // 
            // _menuMoveWaypointUp
            // 
            this._menuMoveWaypointUp.Name = "_menuMoveWaypointUp";
            this._menuMoveWaypointUp.Size = new System.Drawing.Size(150, 22);
            this._menuMoveWaypointUp.Text = "Move Upey";
            this._menuMoveWaypointUp.Click += new System.EventHandler(this._menuMoveWaypointUp_Click);
            // 
            // _mnuMoveWaypointDown
            // 
            this._mnuMoveWaypointDown.Name = "_mnuMoveWaypointDown";
            this._mnuMoveWaypointDown.Size = new System.Drawing.Size(150, 22);
            this._mnuMoveWaypointDown.Text = "Move Downey";
            this._mnuMoveWaypointDown.Click += new System.EventHandler(this._mnuMoveWaypointDown_Click);
            // 
            // _mnuDeleteWaypoint
            // 
            this._mnuDeleteWaypoint.Name = "_mnuDeleteWaypoint";
            this._mnuDeleteWaypoint.Size = new System.Drawing.Size(150, 22);
            this._mnuDeleteWaypoint.Text = "Deletey";
            this._mnuDeleteWaypoint.Click += new System.EventHandler(this._mnuDeleteWaypoint_Click);
            // 
            // _mnuReverseRoute
            // 
            this._mnuReverseRoute.Name = "_mnuReverseRoute";
            this._mnuReverseRoute.Size = new System.Drawing.Size(150, 22);
            this._mnuReverseRoute.Text = "Reversey";
            this._mnuReverseRoute.Click += new System.EventHandler(this._mnuReverseRoute_Click);
            // 
            // _mnuClearRoute
            // 
            this._mnuClearRoute.Name = "_mnuClearRoute";
            this._mnuClearRoute.Size = new System.Drawing.Size(150, 22);
            this._mnuClearRoute.Text = "Cleary";
            this._mnuClearRoute.Click += new System.EventHandler(this._mnuClearRoute_Click);
            // 
            // _mnuFlightLogs
            // 
            this._mnuFlightLogs.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.flightToolStripMenuItem,
            this.exportToGPXToolStripMenuItem,
            this.deleteFlightLogToolStripMenuItem});
            this._mnuFlightLogs.Name = "_mnuFlightLogs";
            this._mnuFlightLogs.Size = new System.Drawing.Size(68, 70);
            // 
            // flightToolStripMenuItem
            // 
            this.flightToolStripMenuItem.Name = "flightToolStripMenuItem";
            this.flightToolStripMenuItem.Size = new System.Drawing.Size(67, 22);
            // 
            // exportToGPXToolStripMenuItem
            // 
            this.exportToGPXToolStripMenuItem.Name = "exportToGPXToolStripMenuItem";
            this.exportToGPXToolStripMenuItem.Size = new System.Drawing.Size(67, 22);
            // 
            // deleteFlightLogToolStripMenuItem
            // 
            this.deleteFlightLogToolStripMenuItem.Name = "deleteFlightLogToolStripMenuItem";
            this.deleteFlightLogToolStripMenuItem.Size = new System.Drawing.Size(67, 22);
            // 
            // _dgvRouteWaypoints
            // 
            this._dgvRouteWaypoints.AllowUserToAddRows = false;
            this._dgvRouteWaypoints.AllowUserToDeleteRows = false;
            this._dgvRouteWaypoints.AllowUserToResizeColumns = false;
            this._dgvRouteWaypoints.AllowUserToResizeRows = false;
            this._dgvRouteWaypoints.AutoGenerateColumns = false;
            this._dgvRouteWaypoints.BackgroundColor = System.Drawing.SystemColors.Window;
            this._dgvRouteWaypoints.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_dgvRouteWaypoints.BackgroundImage")));
            this._dgvRouteWaypoints.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._dgvRouteWaypoints.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            dataGridViewCellStyle20.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle20.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle20.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle20.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle20.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this._dgvRouteWaypoints.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle20;
            this._dgvRouteWaypoints.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this._dgvRouteWaypoints.ColumnHeadersVisible = false;
            this._dgvRouteWaypoints.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._colWaypointNameOf,
            this._colWaypointDistance,
            this._colWaypointBearing});
            this._dgvRouteWaypoints.ContextMenuStrip = this._mnuEditRoute;
            this._dgvRouteWaypoints.DataSource = this._srcRouteWaypoints;
            dataGridViewCellStyle21.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle21.BackColor = System.Drawing.Color.Transparent;
            dataGridViewCellStyle21.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle21.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle21.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(145)))), ((int)(((byte)(177)))), ((int)(((byte)(223)))));
            dataGridViewCellStyle21.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle21.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this._dgvRouteWaypoints.DefaultCellStyle = dataGridViewCellStyle21;
            this._dgvRouteWaypoints.Dock = System.Windows.Forms.DockStyle.Fill;
            this._dgvRouteWaypoints.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._dgvRouteWaypoints.Location = new System.Drawing.Point(1, 26);
            this._dgvRouteWaypoints.Margin = new System.Windows.Forms.Padding(10);
            this._dgvRouteWaypoints.MultiSelect = false;
            this._dgvRouteWaypoints.Name = "_dgvRouteWaypoints";
            this._dgvRouteWaypoints.ReadOnly = true;
            dataGridViewCellStyle22.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle22.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle22.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle22.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle22.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle22.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle22.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this._dgvRouteWaypoints.RowHeadersDefaultCellStyle = dataGridViewCellStyle22;
            this._dgvRouteWaypoints.RowHeadersVisible = false;
            dataGridViewCellStyle23.BackColor = System.Drawing.Color.Transparent;
            dataGridViewCellStyle23.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle23.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(145)))), ((int)(((byte)(177)))), ((int)(((byte)(223)))));
            dataGridViewCellStyle23.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            this._dgvRouteWaypoints.RowsDefaultCellStyle = dataGridViewCellStyle23;
            this._dgvRouteWaypoints.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._dgvRouteWaypoints.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._dgvRouteWaypoints.Size = new System.Drawing.Size(258, 269);
            this._dgvRouteWaypoints.TabIndex = 0;
            this._dgvRouteWaypoints.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this._dgvRouteWaypoints_CellDoubleClick);
            this._dgvRouteWaypoints.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this._dgvRouteWaypoints_CellFormatting);
            this._dgvRouteWaypoints.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this._dgvRouteWaypoints_CellMouseEnter);
            // 
            // _colWaypointNameOf
            // 
            this._colWaypointNameOf.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._colWaypointNameOf.HeaderText = "Name";
            this._colWaypointNameOf.Name = "_colWaypointNameOf";
            this._colWaypointNameOf.ReadOnly = true;
            // 
            // _colWaypointDistance
            // 
            this._colWaypointDistance.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._colWaypointDistance.DataPropertyName = "Distance";
            dataGridViewCellStyle24.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this._colWaypointDistance.DefaultCellStyle = dataGridViewCellStyle24;
            this._colWaypointDistance.HeaderText = "Distance";
            this._colWaypointDistance.Name = "_colWaypointDistance";
            this._colWaypointDistance.ReadOnly = true;
            this._colWaypointDistance.Width = 5;
            // 
            // _colWaypointBearing
            // 
            this._colWaypointBearing.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._colWaypointBearing.DataPropertyName = "Bearing";
            dataGridViewCellStyle25.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this._colWaypointBearing.DefaultCellStyle = dataGridViewCellStyle25;
            this._colWaypointBearing.HeaderText = "Bearing";
            this._colWaypointBearing.Name = "_colWaypointBearing";
            this._colWaypointBearing.ReadOnly = true;
            this._colWaypointBearing.Width = 5;
            // 
            // _srcRouteWaypoints
            // 
            this._srcRouteWaypoints.DataSource = typeof(PRITEDEX.Freedom.Domain.RouteInformation);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._showRouteBriefiningToolStripButton});
            this.toolStrip1.Location = new System.Drawing.Point(1, 1);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(258, 25);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // _showRouteBriefiningToolStripButton
            // 
            this._showRouteBriefiningToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._showRouteBriefiningToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("_showRouteBriefiningToolStripButton.Image")));
            this._showRouteBriefiningToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._showRouteBriefiningToolStripButton.Name = "_showRouteBriefiningToolStripButton";
            this._showRouteBriefiningToolStripButton.Size = new System.Drawing.Size(86, 22);
            this._showRouteBriefiningToolStripButton.Text = "Route Briefing";
            this._showRouteBriefiningToolStripButton.Click += new System.EventHandler(this._showRouteBriefiningToolStripButton_Click);
            // 
            // RouteSidebarPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._dgvRouteWaypoints);
            this.Controls.Add(this.toolStrip1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinimumSize = new System.Drawing.Size(260, 296);
            this.Name = "RouteSidebarPanel";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(260, 296);
            this.Load += new System.EventHandler(this.RouteSidebarPanel_Load);
            this._mnuEditRoute.ResumeLayout(false);
            this._mnuFlightLogs.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._dgvRouteWaypoints)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._srcRouteWaypoints)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ContextMenuStrip _mnuEditRoute;
        private Garvelin.Desktop.Controls.GarvelinDataGridView _dgvRouteWaypoints;
        private System.Windows.Forms.BindingSource _srcRouteWaypoints;
        private System.Windows.Forms.ToolStripMenuItem _mnuInsertWaypoint;
        private System.Windows.Forms.ToolStripMenuItem _menuMoveWaypointUp;
        private System.Windows.Forms.ToolStripMenuItem _mnuMoveWaypointDown;
        private System.Windows.Forms.ToolStripMenuItem _mnuDeleteWaypoint;
        private System.Windows.Forms.ToolStripMenuItem _mnuReverseRoute;
        private System.Windows.Forms.ToolStripMenuItem _mnuClearRoute;
        private System.Windows.Forms.DataGridViewTextBoxColumn _colWaypointNameOf;
        private System.Windows.Forms.DataGridViewTextBoxColumn _colWaypointDistance;
        private System.Windows.Forms.DataGridViewTextBoxColumn _colWaypointBearing;
        private System.Windows.Forms.ContextMenuStrip _mnuFlightLogs;
        private System.Windows.Forms.ToolStripMenuItem flightToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteFlightLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportToGPXToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton _showRouteBriefiningToolStripButton;
    }
}
