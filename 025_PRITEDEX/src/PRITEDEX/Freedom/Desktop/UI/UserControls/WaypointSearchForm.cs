/*
 * Shows a dialog that hosts WaypointSearch with every searchable kind except GPS locations, for
 * picking one waypoint. Only the view-on-map button column stays visible, and pressing it centers
 * the supplied map on the result and pings it there. The caller reads `SelectedWaypoint` after the
 * dialog closes with OK, and OK is only accepted while a row is selected.
 */
using System;
using System.Windows.Forms;
using Garvelin.Components.Common;
using Garvelin.Desktop.Controls;
using Garvelin.RoutePlan;
using Garvelin.RoutePlan.Search;
using Garvelin.Windows.UI.Notifications;

namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
    public class WaypointSearchForm : GarvelinBasicForm
    {
        public WaypointSearchForm(Map map, PointOfInterestManager poiManager)
        {
            _poiManager = poiManager;
            _map = map;
            InitializeComponent();         
        }

        /// <summary>
        /// Load runs before OnShown, so the columns are hidden before the search control is set up.
        /// </summary>
        void WaypointSearchForm_Load(object sender, EventArgs e)
        {
            _searchControl.ShowRouteToColumn = false;
            _searchControl.ShowAppendRouteColumn = false;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            SearchableItem filter = SearchableItem.All;
            // Clears the GpsLocations flag from All, so every other searchable kind stays in the
            // filter.
            filter &= ~SearchableItem.GpsLocations;
            // Runs in OnShown, so the presenter is created only once the form is on screen.
            _searchControl.Setup(filter, _poiManager);
            _searchControl.Focus();
        }


        public Waypoint SelectedWaypoint
        {
            get { return _searchControl.SelectedWaypoint; }
        }

        PointOfInterestManager _poiManager;
        Map _map;

        private void _btnConfirm_Click(object sender, EventArgs e)
        {
            // Confirm is also the AcceptButton, so Enter with no row selected shows the message
            // and leaves the dialog open.
            if (SelectedWaypoint == null)
            {
                GarvelinMessageBox.Show(this, "WaypointSearchForm.NoWaypointSelected", MessageBoxButtons.OK);
            }
            else
            {
                // Setting DialogResult closes a modal dialog and returns OK to the caller.
                this.DialogResult = DialogResult.OK;
            }
        }

        private void _btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// The only search event this form subscribes to, since the route columns are hidden.
        /// </summary>
        private void _searchControl_ViewWaypoint(object sender, EventArgs e)
        {
            SearchResult result = _searchControl.SelectedResult;
            if (result != null)
            {
                _map.Focus(result.Location);
                // The ping is skipped when the map engine has no notifications extension, but the
                // map still moves to the location.
                NotificationsMapExtension mapExt = _map.MapEngine.GetMapExtension<NotificationsMapExtension>();
                if (mapExt != null)
                {
                    mapExt.ShowPing(result.Location);
                }
            }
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._btnCancel = new Garvelin.Desktop.Controls.GarvelinButton();
            this._btnConfirm = new Garvelin.Desktop.Controls.GarvelinButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this._searchControl = new PRITEDEX.Freedom.Desktop.UI.UserControls.WaypointSearch();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _btnCancel
            // 
            this._btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._btnCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnCancel.ForeColor = System.Drawing.SystemColors.WindowText;
            this._btnCancel.Location = new System.Drawing.Point(244, 3);
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Size = new System.Drawing.Size(100, 25);
            this._btnCancel.TabIndex = 3;
            this._btnCancel.Text = "Cancel";
            this._btnCancel.UseVisualStyleBackColor = false;
            this._btnCancel.Click += new System.EventHandler(this._btnCancel_Click);
            // 
            // _btnConfirm
            // 
            this._btnConfirm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._btnConfirm.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._btnConfirm.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._btnConfirm.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnConfirm.ForeColor = System.Drawing.SystemColors.WindowText;
            this._btnConfirm.Location = new System.Drawing.Point(3, 3);
            this._btnConfirm.Name = "_btnConfirm";
            this._btnConfirm.Size = new System.Drawing.Size(100, 25);
            this._btnConfirm.TabIndex = 4;
            this._btnConfirm.Text = "OK";
            this._btnConfirm.UseVisualStyleBackColor = false;
            this._btnConfirm.Click += new System.EventHandler(this._btnConfirm_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._btnConfirm);
            this.panel1.Controls.Add(this._btnCancel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 359);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(347, 32);
            this.panel1.TabIndex = 6;
            // 
            // _searchControl
            // 
            this._searchControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._searchControl.IsSelectionMode = true;
            this._searchControl.Location = new System.Drawing.Point(0, 0);
            this._searchControl.Name = "_searchControl";
            this._searchControl.Padding = new System.Windows.Forms.Padding(3);
            this._searchControl.Size = new System.Drawing.Size(347, 359);
            this._searchControl.TabIndex = 5;
            this._searchControl.ViewWaypoint += new System.EventHandler(this._searchControl_ViewWaypoint);
            // 
            // WaypointSearchForm
            // 
            this.AcceptButton = this._btnConfirm;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._btnCancel;
            this.ClientSize = new System.Drawing.Size(347, 391);
            this.Controls.Add(this._searchControl);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaypointSearchForm";
            this.Text = "WaypointSearchForm";
            this.Load += new System.EventHandler(this.WaypointSearchForm_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region Controls

        private System.ComponentModel.IContainer components;
        private GarvelinButton _btnCancel;
        private GarvelinButton _btnConfirm;
        private WaypointSearch _searchControl;
        private Panel panel1;

        #endregion
    }
}
