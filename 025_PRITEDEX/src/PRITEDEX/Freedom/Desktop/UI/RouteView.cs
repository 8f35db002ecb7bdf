/*
 * Shows a route as a read-only grid of waypoints and closes on the button. The constructor builds
 * the designer controls and then takes the presenter, unit settings and vocabulary service, which
 * Load and cell formatting rely on. Load binds the presenter's current route information to the
 * grid and adds the distance unit to the distance header. Cell formatting rewrites each bound
 * value as text: coordinates from the row's Location, a name or its coordinates, a degree sign on
 * bearings, and distances in the chosen unit.
 */
using System;
using System.Windows.Forms;

using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Presentation;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.Desktop.Controls;

namespace PRITEDEX.Freedom.Desktop.UI
{
  public class RouteView : GarvelinTitledForm
  {
    private readonly RouteInformationPresenter _presenter;
    private readonly UnitSettings _unitSettings;
    private readonly VocabularyService _vocab;

    public RouteView()
    {
      InitializeComponent();
      _presenter = new RouteInformationPresenter();
      _unitSettings = UnitSettings.Current;
      _vocab = VocabularyService.Instance;
    }

    private void RouteView_Load(object sender, EventArgs e)
    {
      // Replaces the design-time RouteInformation type schema with the presenter's live data, so
      // rows appear only after Load.
      routeViewBinding.DataSource = _presenter.CurrentRouteInformation;
      // Appends the unit in brackets, so the header reads as the designer text followed by "
      // (unit)".
      _colDistance.HeaderText += string.Format(" ({0})", _vocab.GetEnumText(_unitSettings.DistanceUnit, true));
    }

    private void routeGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
      // Null cell values are left as they are.
      if (e.Value != null)
      {
        if (e.ColumnIndex == _colLatitude.Index)
        {
          // The latitude and longitude columns ignore their bound value and format from Location
          // instead, with true selecting the latitude part and false the longitude part.
          var row = (RouteInformation) _dgvRoutes.Rows[e.RowIndex].DataBoundItem;
          e.Value = FormatService.FormatCoordinatePart(CoordinateFormat.DecimalDegrees, row.Location, true);
        }
        else
          if (e.ColumnIndex == _colLongitude.Index)
        {
          var row = (RouteInformation) _dgvRoutes.Rows[e.RowIndex].DataBoundItem;
          e.Value = FormatService.FormatCoordinatePart(CoordinateFormat.DecimalDegrees, row.Location, false);
        }

        // The waypoint name, or its coordinates when it has none.
        if (e.ColumnIndex == _colName.Index)
        {
          var row = (RouteInformation) _dgvRoutes.Rows[e.RowIndex].DataBoundItem;
          e.Value = row.Name;
          if (string.IsNullOrEmpty(row.Name))
          {
            // A row without a name shows its decimal-degree coordinates instead of a blank cell.
            e.Value = FormatService.FormatCoordinate(CoordinateFormat.DecimalDegrees, 0, row.Location);
          }
        }

        // The degrees symbol.
        if (e.ColumnIndex == _colBearing.Index)
        {
          // A bearing of 45 displays as "45°".
          e.Value = $"{e.Value}{"°"}";
        }

        // Lop off trailing decimals
        if (e.Value != null)
        {
          if (e.ColumnIndex == _colDistance.Index)
          {
            // Distance cells hold a Distance object, which is converted to the selected unit and
            // shown with two decimals, such as 12.3456 becoming "12.35".
            var row = (Garvelin.Components.Common.Distance) e.Value;
            e.Value = row.GetValue(_unitSettings.DistanceUnit).ToString("N2");
          }

          if (e.ColumnIndex == _colRemainingDistance.Index)
          {
            var row = (Garvelin.Components.Common.Distance) e.Value;
            e.Value = row.GetValue(_unitSettings.DistanceUnit).ToString("N2");
          }
        }
      }
    }

    private void closeButton_Click(object sender, EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      // Designer components are released only on an explicit dispose, not from a finalizer.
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RouteView));
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
      this.routeViewBinding = new System.Windows.Forms.BindingSource(this.components);
      this._dgvRoutes = new GarvelinDataGridView();
      this._colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this._colLatitude = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this._colLongitude = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this._colDistance = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this._colBearing = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this._colRemainingDistance = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this._btnClose = new GarvelinButton();
      this.BindingSource = new System.Windows.Forms.BindingSource(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.routeViewBinding)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._dgvRoutes)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.BindingSource)).BeginInit();
      this.SuspendLayout();
      // 
      // routeViewBinding
      // 
      this.routeViewBinding.DataSource = typeof(RouteInformation);
      // 
      // _dgvRoutes
      // 
      this._dgvRoutes.AllowUserToResizeRows = false;
      this._dgvRoutes.AutoGenerateColumns = false;
      this._dgvRoutes.BackgroundColor = System.Drawing.SystemColors.Window;
      this._dgvRoutes.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_dgvRoutes.BackgroundImage")));
      this._dgvRoutes.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this._dgvRoutes.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
      this._dgvRoutes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
      this._dgvRoutes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._colName,
            this._colLatitude,
            this._colLongitude,
            this._colDistance,
            this._colBearing,
            this._colRemainingDistance});
      this._dgvRoutes.DataSource = this.routeViewBinding;
      dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle1.BackColor = System.Drawing.Color.Transparent;
      dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
      dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(145)))), ((int)(((byte)(177)))), ((int)(((byte)(223)))));
      dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
      dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this._dgvRoutes.DefaultCellStyle = dataGridViewCellStyle1;
      this._dgvRoutes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this._dgvRoutes.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
      this._dgvRoutes.Location = new System.Drawing.Point(12, 60);
      this._dgvRoutes.Name = "_dgvRoutes";
      this._dgvRoutes.ReadOnly = true;
      this._dgvRoutes.RowHeadersVisible = false;
      dataGridViewCellStyle2.BackColor = System.Drawing.Color.Transparent;
      dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
      dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(145)))), ((int)(((byte)(177)))), ((int)(((byte)(223)))));
      dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.WindowText;
      this._dgvRoutes.RowsDefaultCellStyle = dataGridViewCellStyle2;
      this._dgvRoutes.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this._dgvRoutes.Size = new System.Drawing.Size(746, 392);
      this._dgvRoutes.TabIndex = 0;
      this._dgvRoutes.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.routeGridView_CellFormatting);
      // 
      // _colName
      // 
      this._colName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this._colName.DataPropertyName = "Name";
      this._colName.HeaderText = "#GarvelinTitledForm._colName#";
      this._colName.Name = "_colName";
      this._colName.ReadOnly = true;
      // 
      // _colLatitude
      // 
      this._colLatitude.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
      this._colLatitude.DataPropertyName = "Latitude";
      this._colLatitude.FillWeight = 30F;
      this._colLatitude.HeaderText = "#GarvelinTitledForm._colLatitude#";
      this._colLatitude.Name = "_colLatitude";
      this._colLatitude.ReadOnly = true;
      this._colLatitude.Width = 185;
      // 
      // _colLongitude
      // 
      this._colLongitude.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
      this._colLongitude.DataPropertyName = "Longitude";
      this._colLongitude.FillWeight = 30F;
      this._colLongitude.HeaderText = "#GarvelinTitledForm._colLongitude#";
      this._colLongitude.Name = "_colLongitude";
      this._colLongitude.ReadOnly = true;
      this._colLongitude.Width = 194;
      // 
      // _colDistance
      // 
      this._colDistance.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
      this._colDistance.DataPropertyName = "Distance";
      dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
      this._colDistance.DefaultCellStyle = dataGridViewCellStyle3;
      this._colDistance.HeaderText = "#GarvelinTitledForm._colDistance#";
      this._colDistance.Name = "_colDistance";
      this._colDistance.ReadOnly = true;
      this._colDistance.Width = 189;
      // 
      // _colBearing
      // 
      this._colBearing.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
      this._colBearing.DataPropertyName = "Bearing";
      dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
      this._colBearing.DefaultCellStyle = dataGridViewCellStyle4;
      this._colBearing.HeaderText = "#GarvelinTitledForm._colBearing#";
      this._colBearing.Name = "_colBearing";
      this._colBearing.ReadOnly = true;
      this._colBearing.Width = 183;
      // 
      // _colRemainingDistance
      // 
      this._colRemainingDistance.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
      this._colRemainingDistance.DataPropertyName = "TotalDistanceRemaining";
      dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
      this._colRemainingDistance.DefaultCellStyle = dataGridViewCellStyle5;
      this._colRemainingDistance.HeaderText = "#GarvelinTitledForm._colRemainingDistance#";
      this._colRemainingDistance.Name = "_colRemainingDistance";
      this._colRemainingDistance.ReadOnly = true;
      this._colRemainingDistance.Width = 239;
      // 
      // _btnClose
      // 
      this._btnClose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
      this._btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this._btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this._btnClose.ForeColor = System.Drawing.SystemColors.WindowText;
      this._btnClose.Location = new System.Drawing.Point(644, 461);
      this._btnClose.Name = "_btnClose";
      this._btnClose.Size = new System.Drawing.Size(113, 28);
      this._btnClose.TabIndex = 1;
      this._btnClose.Text = "Close";
      this._btnClose.UseVisualStyleBackColor = false;
      this._btnClose.Click += new System.EventHandler(this.closeButton_Click);
      // 
      // BindingSource
      // 
      this.BindingSource.DataSource = typeof(RouteInformation);
      // 
      // RouteView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(770, 502);
      this.Controls.Add(this._btnClose);
      this.Controls.Add(this._dgvRoutes);
      this.Name = "RouteView";
      this.ShowInTaskbar = false;
      this.Text = "View My Route";
      this.Load += new System.EventHandler(this.RouteView_Load);
      this.Controls.SetChildIndex(this._dgvRoutes, 0);
      this.Controls.SetChildIndex(this._btnClose, 0);
      ((System.ComponentModel.ISupportInitialize)(this.routeViewBinding)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._dgvRoutes)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.BindingSource)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.BindingSource routeViewBinding;
    private GarvelinDataGridView _dgvRoutes;
    private GarvelinButton _btnClose;
    private BindingSource BindingSource;
    private System.Windows.Forms.DataGridViewTextBoxColumn _colName;
    private System.Windows.Forms.DataGridViewTextBoxColumn _colLatitude;
    private System.Windows.Forms.DataGridViewTextBoxColumn _colLongitude;
    private System.Windows.Forms.DataGridViewTextBoxColumn _colDistance;
    private System.Windows.Forms.DataGridViewTextBoxColumn _colBearing;
    private System.Windows.Forms.DataGridViewTextBoxColumn _colRemainingDistance;
  }
}
