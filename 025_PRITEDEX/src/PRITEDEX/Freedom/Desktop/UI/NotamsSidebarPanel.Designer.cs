namespace PRITEDEX.Freedom.Desktop.UI
{
    partial class NotamsSidebarPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.spinNotamMaxRadius = new System.Windows.Forms.NumericUpDown();
            this._tabControl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this._udHideAtZoomLevel = new System.Windows.Forms.NumericUpDown();
            this._udShowAtZoomLevel = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btnUpdateNotams = new System.Windows.Forms.Button();
            this.btnClearHidden = new System.Windows.Forms.Button();
            this.chkShowHidden = new System.Windows.Forms.CheckBox();
            this.lblLastCheckedTime = new System.Windows.Forms.Label();
            this.lblLastUpdate = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._showShapedCheckBox = new System.Windows.Forms.CheckBox();
            this._allRadioButton = new System.Windows.Forms.RadioButton();
            this._vfrOnlyRadioButton = new System.Windows.Forms.RadioButton();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this._txtNotamUrl = new System.Windows.Forms.TextBox();
            this._lblNotamUrl = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblNotamFilterFIR = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblNotamFilterMaxRadiusUnits = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblNotamFilterTraffic = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblNotamFilterType = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblNotamFilterScope = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblNotamFilterPurpose = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblNotamFilterMaxRadius = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblNotamFilterQCode = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtFIR = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this.ddNotamQCode = new PRITEDEX.Freedom.Desktop.UI.UserControls.GarvelinCheckboxDropDown();
            this.ddNotamPurpose = new PRITEDEX.Freedom.Desktop.UI.UserControls.GarvelinCheckboxDropDown();
            this.ddNotamScope = new PRITEDEX.Freedom.Desktop.UI.UserControls.GarvelinCheckboxDropDown();
            this.ddNotamType = new PRITEDEX.Freedom.Desktop.UI.UserControls.GarvelinCheckboxDropDown();
            this.ddNotamTraffic = new PRITEDEX.Freedom.Desktop.UI.UserControls.GarvelinCheckboxDropDown();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.spinNotamMaxRadius)).BeginInit();
            this._tabControl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._udHideAtZoomLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._udShowAtZoomLevel)).BeginInit();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // spinNotamMaxRadius
            // 
            this.spinNotamMaxRadius.Increment = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.spinNotamMaxRadius.Location = new System.Drawing.Point(134, 176);
            this.spinNotamMaxRadius.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.spinNotamMaxRadius.Name = "spinNotamMaxRadius";
            this.spinNotamMaxRadius.Size = new System.Drawing.Size(96, 20);
            this.spinNotamMaxRadius.TabIndex = 19;
            this.spinNotamMaxRadius.Value = global::Garvelin.Windows.UI.Properties.Settings.Default.Sidebar_NOTAMS_NotamMaxRadius;
            this.spinNotamMaxRadius.ValueChanged += new System.EventHandler(this.spinNotamMaxRadius_ValueChanged);
            // 
            // _tabControl
            // 
            this._tabControl.Controls.Add(this.tabPage1);
            this._tabControl.Controls.Add(this.tabPage2);
            this._tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tabControl.Location = new System.Drawing.Point(0, 0);
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            this._tabControl.Size = new System.Drawing.Size(279, 298);
            this._tabControl.TabIndex = 27;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this._udHideAtZoomLevel);
            this.tabPage1.Controls.Add(this._udShowAtZoomLevel);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.btnUpdateNotams);
            this.tabPage1.Controls.Add(this.btnClearHidden);
            this.tabPage1.Controls.Add(this.chkShowHidden);
            this.tabPage1.Controls.Add(this.lblLastCheckedTime);
            this.tabPage1.Controls.Add(this.lblLastUpdate);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this._showShapedCheckBox);
            this.tabPage1.Controls.Add(this._allRadioButton);
            this.tabPage1.Controls.Add(this._vfrOnlyRadioButton);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(271, 272);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Options";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // _udHideAtZoomLevel
            // 
            this._udHideAtZoomLevel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._udHideAtZoomLevel.Location = new System.Drawing.Point(137, 99);
            this._udHideAtZoomLevel.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this._udHideAtZoomLevel.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._udHideAtZoomLevel.Name = "_udHideAtZoomLevel";
            this._udHideAtZoomLevel.Size = new System.Drawing.Size(51, 23);
            this._udHideAtZoomLevel.TabIndex = 31;
            this._udHideAtZoomLevel.Value = new decimal(new int[] {
            14,
            0,
            0,
            0});
            this._udHideAtZoomLevel.ValueChanged += new System.EventHandler(this._udHideAtZoomLevel_ValueChanged);
            // 
            // _udShowAtZoomLevel
            // 
            this._udShowAtZoomLevel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._udShowAtZoomLevel.Location = new System.Drawing.Point(137, 67);
            this._udShowAtZoomLevel.Maximum = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this._udShowAtZoomLevel.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this._udShowAtZoomLevel.Name = "_udShowAtZoomLevel";
            this._udShowAtZoomLevel.Size = new System.Drawing.Size(51, 23);
            this._udShowAtZoomLevel.TabIndex = 31;
            this._udShowAtZoomLevel.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this._udShowAtZoomLevel.ValueChanged += new System.EventHandler(this._udShowAtZoomLevel_ValueChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(23, 103);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(110, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Maximum Zoom Level";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(23, 71);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(107, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Minimum Zoom Level";
            this.toolTip1.SetToolTip(this.label3, "Adjust the zoom at which the NOTAMs are shown");
            // 
            // btnUpdateNotams
            // 
            this.btnUpdateNotams.Location = new System.Drawing.Point(23, 185);
            this.btnUpdateNotams.Name = "btnUpdateNotams";
            this.btnUpdateNotams.Size = new System.Drawing.Size(107, 23);
            this.btnUpdateNotams.TabIndex = 7;
            this.btnUpdateNotams.Text = "Update Notams";
            this.toolTip1.SetToolTip(this.btnUpdateNotams, "Update Notams Now");
            this.btnUpdateNotams.UseVisualStyleBackColor = true;
            this.btnUpdateNotams.Click += new System.EventHandler(this.btnUpdateNotams_Click);
            // 
            // btnClearHidden
            // 
            this.btnClearHidden.Location = new System.Drawing.Point(136, 185);
            this.btnClearHidden.Name = "btnClearHidden";
            this.btnClearHidden.Size = new System.Drawing.Size(107, 23);
            this.btnClearHidden.TabIndex = 8;
            this.btnClearHidden.Text = "Clear Hidden";
            this.toolTip1.SetToolTip(this.btnClearHidden, "Clear hidden Notams");
            this.btnClearHidden.UseVisualStyleBackColor = true;
            this.btnClearHidden.Click += new System.EventHandler(this.btnClearHidden_Click);
            // 
            // chkShowHidden
            // 
            this.chkShowHidden.AutoSize = true;
            this.chkShowHidden.Location = new System.Drawing.Point(23, 158);
            this.chkShowHidden.Name = "chkShowHidden";
            this.chkShowHidden.Size = new System.Drawing.Size(129, 17);
            this.chkShowHidden.TabIndex = 6;
            this.chkShowHidden.Text = "Show Hidden Notams";
            this.chkShowHidden.UseVisualStyleBackColor = true;
            this.chkShowHidden.CheckedChanged += new System.EventHandler(this.chkShowHidden_CheckedChanged);
            // 
            // lblLastCheckedTime
            // 
            this.lblLastCheckedTime.AutoSize = true;
            this.lblLastCheckedTime.Location = new System.Drawing.Point(103, 216);
            this.lblLastCheckedTime.Name = "lblLastCheckedTime";
            this.lblLastCheckedTime.Size = new System.Drawing.Size(72, 13);
            this.lblLastCheckedTime.TabIndex = 6;
            this.lblLastCheckedTime.Text = "Last checked";
            this.toolTip1.SetToolTip(this.lblLastCheckedTime, "Last time checked Notam updates");
            // 
            // lblLastUpdate
            // 
            this.lblLastUpdate.AutoSize = true;
            this.lblLastUpdate.Location = new System.Drawing.Point(103, 236);
            this.lblLastUpdate.Name = "lblLastUpdate";
            this.lblLastUpdate.Size = new System.Drawing.Size(35, 13);
            this.lblLastUpdate.TabIndex = 6;
            this.lblLastUpdate.Text = "label2";
            this.toolTip1.SetToolTip(this.lblLastUpdate, "Last time updated Notams");
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(23, 216);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(76, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Last Checked:";
            this.toolTip1.SetToolTip(this.label2, "Last time checked Notam updates");
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(23, 236);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Last Updated:";
            this.toolTip1.SetToolTip(this.label1, "Last time updated Notams");
            // 
            // _showShapedCheckBox
            // 
            this._showShapedCheckBox.AutoSize = true;
            this._showShapedCheckBox.Location = new System.Drawing.Point(23, 134);
            this._showShapedCheckBox.Name = "_showShapedCheckBox";
            this._showShapedCheckBox.Size = new System.Drawing.Size(110, 17);
            this._showShapedCheckBox.TabIndex = 5;
            this._showShapedCheckBox.Text = "Shaped NOTAMs";
            this._showShapedCheckBox.UseVisualStyleBackColor = true;
            this._showShapedCheckBox.CheckedChanged += new System.EventHandler(this._showShapedCheckBox_CheckedChanged);
            // 
            // _allRadioButton
            // 
            this._allRadioButton.AutoSize = true;
            this._allRadioButton.Location = new System.Drawing.Point(23, 42);
            this._allRadioButton.Name = "_allRadioButton";
            this._allRadioButton.Size = new System.Drawing.Size(66, 17);
            this._allRadioButton.TabIndex = 3;
            this._allRadioButton.TabStop = true;
            this._allRadioButton.Text = "Show All";
            this._allRadioButton.UseVisualStyleBackColor = true;
            this._allRadioButton.CheckedChanged += new System.EventHandler(this._allRadioButton_CheckedChanged);
            // 
            // _vfrOnlyRadioButton
            // 
            this._vfrOnlyRadioButton.AutoSize = true;
            this._vfrOnlyRadioButton.Location = new System.Drawing.Point(23, 19);
            this._vfrOnlyRadioButton.Name = "_vfrOnlyRadioButton";
            this._vfrOnlyRadioButton.Size = new System.Drawing.Size(100, 17);
            this._vfrOnlyRadioButton.TabIndex = 2;
            this._vfrOnlyRadioButton.TabStop = true;
            this._vfrOnlyRadioButton.Text = "Show VFR Only";
            this._vfrOnlyRadioButton.UseVisualStyleBackColor = true;
            this._vfrOnlyRadioButton.CheckedChanged += new System.EventHandler(this._vfrOnlyRadioButton_CheckedChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this._txtNotamUrl);
            this.tabPage2.Controls.Add(this._lblNotamUrl);
            this.tabPage2.Controls.Add(this._lblNotamFilterFIR);
            this.tabPage2.Controls.Add(this._lblNotamFilterMaxRadiusUnits);
            this.tabPage2.Controls.Add(this._lblNotamFilterTraffic);
            this.tabPage2.Controls.Add(this._lblNotamFilterType);
            this.tabPage2.Controls.Add(this._lblNotamFilterScope);
            this.tabPage2.Controls.Add(this._lblNotamFilterPurpose);
            this.tabPage2.Controls.Add(this._lblNotamFilterMaxRadius);
            this.tabPage2.Controls.Add(this._lblNotamFilterQCode);
            this.tabPage2.Controls.Add(this._txtFIR);
            this.tabPage2.Controls.Add(this.spinNotamMaxRadius);
            this.tabPage2.Controls.Add(this.ddNotamQCode);
            this.tabPage2.Controls.Add(this.ddNotamPurpose);
            this.tabPage2.Controls.Add(this.ddNotamScope);
            this.tabPage2.Controls.Add(this.ddNotamType);
            this.tabPage2.Controls.Add(this.ddNotamTraffic);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(271, 272);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Advanced";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // _txtNotamUrl
            // 
            this._txtNotamUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._txtNotamUrl.Location = new System.Drawing.Point(134, 200);
            this._txtNotamUrl.Name = "_txtNotamUrl";
            this._txtNotamUrl.Size = new System.Drawing.Size(121, 20);
            this._txtNotamUrl.TabIndex = 28;
            this._txtNotamUrl.TextChanged += new System.EventHandler(this._txtNotamUrl_TextChanged);
            // 
            // _lblNotamUrl
            // 
            this._lblNotamUrl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblNotamUrl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblNotamUrl.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblNotamUrl.Location = new System.Drawing.Point(15, 202);
            this._lblNotamUrl.Name = "_lblNotamUrl";
            this._lblNotamUrl.Size = new System.Drawing.Size(110, 14);
            this._lblNotamUrl.TabIndex = 27;
            this._lblNotamUrl.Text = "_lblNotamUrl";
            this._lblNotamUrl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _lblNotamFilterFIR
            // 
            this._lblNotamFilterFIR.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblNotamFilterFIR.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblNotamFilterFIR.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblNotamFilterFIR.Location = new System.Drawing.Point(15, 20);
            this._lblNotamFilterFIR.Name = "_lblNotamFilterFIR";
            this._lblNotamFilterFIR.Size = new System.Drawing.Size(110, 14);
            this._lblNotamFilterFIR.TabIndex = 17;
            this._lblNotamFilterFIR.Text = "_lblNotamFilterFIR";
            this._lblNotamFilterFIR.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _lblNotamFilterMaxRadiusUnits
            // 
            this._lblNotamFilterMaxRadiusUnits.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblNotamFilterMaxRadiusUnits.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblNotamFilterMaxRadiusUnits.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblNotamFilterMaxRadiusUnits.Location = new System.Drawing.Point(233, 179);
            this._lblNotamFilterMaxRadiusUnits.Name = "_lblNotamFilterMaxRadiusUnits";
            this._lblNotamFilterMaxRadiusUnits.Size = new System.Drawing.Size(22, 14);
            this._lblNotamFilterMaxRadiusUnits.TabIndex = 26;
            this._lblNotamFilterMaxRadiusUnits.Text = "garvelinLabel1";
            // 
            // _lblNotamFilterTraffic
            // 
            this._lblNotamFilterTraffic.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblNotamFilterTraffic.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblNotamFilterTraffic.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblNotamFilterTraffic.Location = new System.Drawing.Point(15, 71);
            this._lblNotamFilterTraffic.Name = "_lblNotamFilterTraffic";
            this._lblNotamFilterTraffic.Size = new System.Drawing.Size(110, 14);
            this._lblNotamFilterTraffic.TabIndex = 13;
            this._lblNotamFilterTraffic.Text = "_lblNotamFilterTraffic";
            this._lblNotamFilterTraffic.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _lblNotamFilterType
            // 
            this._lblNotamFilterType.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblNotamFilterType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblNotamFilterType.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblNotamFilterType.Location = new System.Drawing.Point(15, 44);
            this._lblNotamFilterType.Name = "_lblNotamFilterType";
            this._lblNotamFilterType.Size = new System.Drawing.Size(110, 14);
            this._lblNotamFilterType.TabIndex = 12;
            this._lblNotamFilterType.Text = "_lblNotamFilterType";
            this._lblNotamFilterType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _lblNotamFilterScope
            // 
            this._lblNotamFilterScope.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblNotamFilterScope.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblNotamFilterScope.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblNotamFilterScope.Location = new System.Drawing.Point(15, 99);
            this._lblNotamFilterScope.Name = "_lblNotamFilterScope";
            this._lblNotamFilterScope.Size = new System.Drawing.Size(110, 14);
            this._lblNotamFilterScope.TabIndex = 18;
            this._lblNotamFilterScope.Text = "_lblNotamFilterScope";
            this._lblNotamFilterScope.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _lblNotamFilterPurpose
            // 
            this._lblNotamFilterPurpose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblNotamFilterPurpose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblNotamFilterPurpose.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblNotamFilterPurpose.Location = new System.Drawing.Point(15, 126);
            this._lblNotamFilterPurpose.Name = "_lblNotamFilterPurpose";
            this._lblNotamFilterPurpose.Size = new System.Drawing.Size(110, 14);
            this._lblNotamFilterPurpose.TabIndex = 16;
            this._lblNotamFilterPurpose.Text = "_lblNotamFilterPurpose";
            this._lblNotamFilterPurpose.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _lblNotamFilterMaxRadius
            // 
            this._lblNotamFilterMaxRadius.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblNotamFilterMaxRadius.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblNotamFilterMaxRadius.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblNotamFilterMaxRadius.Location = new System.Drawing.Point(15, 179);
            this._lblNotamFilterMaxRadius.Name = "_lblNotamFilterMaxRadius";
            this._lblNotamFilterMaxRadius.Size = new System.Drawing.Size(110, 14);
            this._lblNotamFilterMaxRadius.TabIndex = 15;
            this._lblNotamFilterMaxRadius.Text = "_lblNotamFilterMaxRadius";
            this._lblNotamFilterMaxRadius.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _lblNotamFilterQCode
            // 
            this._lblNotamFilterQCode.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblNotamFilterQCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblNotamFilterQCode.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblNotamFilterQCode.Location = new System.Drawing.Point(15, 152);
            this._lblNotamFilterQCode.Name = "_lblNotamFilterQCode";
            this._lblNotamFilterQCode.Size = new System.Drawing.Size(110, 14);
            this._lblNotamFilterQCode.TabIndex = 14;
            this._lblNotamFilterQCode.Text = "_lblNotamFilterQCode";
            this._lblNotamFilterQCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _txtFIR
            // 
            this._txtFIR.AllowedCharactersRegex = null;
            this._txtFIR.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._txtFIR.BackColor = System.Drawing.Color.White;
            this._txtFIR.FontOverride = false;
            this._txtFIR.HasError = false;
            this._txtFIR.IsHtmlVisible = true;
            this._txtFIR.Location = new System.Drawing.Point(134, 15);
            this._txtFIR.Name = "_txtFIR";
            this._txtFIR.Size = new System.Drawing.Size(121, 20);
            this._txtFIR.TabIndex = 20;
            this._txtFIR.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this._txtFIR.TextChanged += new System.EventHandler(this._txtFIR_TextChanged);
            // 
            // ddNotamQCode
            // 
            this.ddNotamQCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddNotamQCode.Location = new System.Drawing.Point(134, 149);
            this.ddNotamQCode.Name = "ddNotamQCode";
            this.ddNotamQCode.Size = new System.Drawing.Size(121, 21);
            this.ddNotamQCode.TabIndex = 21;
            // 
            // ddNotamPurpose
            // 
            this.ddNotamPurpose.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddNotamPurpose.Location = new System.Drawing.Point(134, 122);
            this.ddNotamPurpose.Name = "ddNotamPurpose";
            this.ddNotamPurpose.Size = new System.Drawing.Size(121, 21);
            this.ddNotamPurpose.TabIndex = 22;
            // 
            // ddNotamScope
            // 
            this.ddNotamScope.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddNotamScope.Location = new System.Drawing.Point(134, 95);
            this.ddNotamScope.Name = "ddNotamScope";
            this.ddNotamScope.Size = new System.Drawing.Size(121, 21);
            this.ddNotamScope.TabIndex = 23;
            // 
            // ddNotamType
            // 
            this.ddNotamType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddNotamType.Location = new System.Drawing.Point(134, 41);
            this.ddNotamType.Name = "ddNotamType";
            this.ddNotamType.Size = new System.Drawing.Size(121, 21);
            this.ddNotamType.TabIndex = 24;
            // 
            // ddNotamTraffic
            // 
            this.ddNotamTraffic.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddNotamTraffic.Location = new System.Drawing.Point(134, 68);
            this.ddNotamTraffic.Name = "ddNotamTraffic";
            this.ddNotamTraffic.Size = new System.Drawing.Size(121, 21);
            this.ddNotamTraffic.TabIndex = 25;
            // 
            // NotamsSidebarPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tabControl);
            this.MinimumSize = new System.Drawing.Size(279, 254);
            this.Name = "NotamsSidebarPanel";
            this.Size = new System.Drawing.Size(279, 298);
            this.Load += new System.EventHandler(this.NotamsSidebarPanel_Load);
            ((System.ComponentModel.ISupportInitialize)(this.spinNotamMaxRadius)).EndInit();
            this._tabControl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._udHideAtZoomLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._udShowAtZoomLevel)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Garvelin.Desktop.Controls.GarvelinLabel _lblNotamFilterMaxRadiusUnits;
        private UI.UserControls.GarvelinCheckboxDropDown ddNotamQCode;
        private UI.UserControls.GarvelinCheckboxDropDown ddNotamPurpose;
        private UI.UserControls.GarvelinCheckboxDropDown ddNotamScope;
        private UI.UserControls.GarvelinCheckboxDropDown ddNotamType;
        private UI.UserControls.GarvelinCheckboxDropDown ddNotamTraffic;
        private Garvelin.Desktop.Controls.GarvelinTextBox _txtFIR;
        private System.Windows.Forms.NumericUpDown spinNotamMaxRadius;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblNotamFilterQCode;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblNotamFilterMaxRadius;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblNotamFilterPurpose;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblNotamFilterFIR;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblNotamFilterScope;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblNotamFilterType;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblNotamFilterTraffic;
        private System.Windows.Forms.TabControl _tabControl;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.CheckBox _showShapedCheckBox;
        private System.Windows.Forms.RadioButton _allRadioButton;
        private System.Windows.Forms.RadioButton _vfrOnlyRadioButton;
        private System.Windows.Forms.Label lblLastUpdate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnClearHidden;
        private System.Windows.Forms.CheckBox chkShowHidden;
        private System.Windows.Forms.Button btnUpdateNotams;
        private System.Windows.Forms.Label lblLastCheckedTime;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ToolTip toolTip1;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblNotamUrl;
        private System.Windows.Forms.TextBox _txtNotamUrl;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown _udShowAtZoomLevel;
        private System.Windows.Forms.NumericUpDown _udHideAtZoomLevel;
        private System.Windows.Forms.Label label4;
    }
}
