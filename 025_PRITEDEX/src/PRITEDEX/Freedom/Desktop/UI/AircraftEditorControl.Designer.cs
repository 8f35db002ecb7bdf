namespace PRITEDEX.Freedom.Desktop.UI
{
    partial class AircraftEditorControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AircraftEditorControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this._pictureGroupBox = new System.Windows.Forms.GroupBox();
            this._aircraftImagePictureBox = new System.Windows.Forms.PictureBox();
            this._imageButton = new System.Windows.Forms.Panel();
            this._btnBrowseForAircraftImage = new System.Windows.Forms.Button();
            this._btnSave = new System.Windows.Forms.Button();
            this._tabControl = new System.Windows.Forms.TabControl();
            this._aircraftInfoTabPage = new System.Windows.Forms.TabPage();
            this._lblRateOfClimbUnit = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtRateOfClimb = new PRITEDEX.Freedom.Desktop.UI.SpeedEntryControl();
            this._lblRateOfClimb = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._speedsGroupBox = new System.Windows.Forms.GroupBox();
            this._lblSpeedUnits = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._cmbSpeedUnits = new System.Windows.Forms.ComboBox();
            this._txtBestClimbSpeed = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._lblBestClimbSpeed = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtSpeedNeverExceed = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._lblSpeedNeverExceed = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtCruiseSpeed = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._lblCruiseSpeed = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtRegistration = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._lblRegistration = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtManufacturer = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._txtModel = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._txtYear = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._lblManufacture = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblModel = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblYear = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._weightAndBalanceTabPage = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this._weightBalanceLeverArmsDataGridView = new Garvelin.Desktop.Controls.GarvelinDataGridView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._btnAddWeightBalanceLeverArm = new System.Windows.Forms.ToolStripButton();
            this._btnDeleteWeightBalanceLeverArm = new System.Windows.Forms.ToolStripButton();
            this._weightsTopPanel = new System.Windows.Forms.Panel();
            this._weightsGroupBox = new System.Windows.Forms.GroupBox();
            this._txtEmptyWeight = new PRITEDEX.Freedom.Desktop.UI.WeightEntryControl();
            this._lblMaxTakeoffWeight = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtEmptyCofG = new PRITEDEX.Freedom.Desktop.UI.DistanceEntryControl();
            this._txtMaxTakeoffWeight = new PRITEDEX.Freedom.Desktop.UI.WeightEntryControl();
            this._lblEmptyCofG = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblEmptyWeight = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblLowestCentreOfGravityAtMaxWeight = new System.Windows.Forms.Label();
            this._txtCentreOfGravityMax = new PRITEDEX.Freedom.Desktop.UI.DistanceEntryControl();
            this._txtLowestCentreOfGravityAtMaxWeight = new PRITEDEX.Freedom.Desktop.UI.DistanceEntryControl();
            this._lblCentreOfGravityMax = new System.Windows.Forms.Label();
            this._lblMaxWeightAtLowestCentreOfGravity = new System.Windows.Forms.Label();
            this._txtCentreOfGravityMin = new PRITEDEX.Freedom.Desktop.UI.DistanceEntryControl();
            this._txtMaxWeightAtLowestCentreOfGravity = new PRITEDEX.Freedom.Desktop.UI.WeightEntryControl();
            this._lblCentreOfGravityMin = new System.Windows.Forms.Label();
            this._fuelGroupBox = new System.Windows.Forms.GroupBox();
            this._lblClimbFuelConsumptionUnits = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblCruiseFuelConsumptionUnits = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblMaxFuelUnits = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtFuelArm = new PRITEDEX.Freedom.Desktop.UI.DistanceEntryControl();
            this._lblFuelArm = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtClimbFuelConsumption = new PRITEDEX.Freedom.Desktop.UI.VolumeEntryControl();
            this._lblClimbFuelConsumption = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtCruiseFuelConsumption = new PRITEDEX.Freedom.Desktop.UI.VolumeEntryControl();
            this._lblCruiseFuelConsumption = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblFuelType = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._cmbFuelType = new System.Windows.Forms.ComboBox();
            this._txtMaximumFuel = new PRITEDEX.Freedom.Desktop.UI.VolumeEntryControl();
            this._lblMaximumFuel = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._weightAndBalanceGraph = new PRITEDEX.Freedom.Desktop.UI.WeightAndBalanceGraph();
            this._saveButtonPanel = new System.Windows.Forms.Panel();
            this._btnMakeFavouriteAircraft = new System.Windows.Forms.Button();
            this._pictureGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._aircraftImagePictureBox)).BeginInit();
            this._imageButton.SuspendLayout();
            this._tabControl.SuspendLayout();
            this._aircraftInfoTabPage.SuspendLayout();
            this._speedsGroupBox.SuspendLayout();
            this._weightAndBalanceTabPage.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._weightBalanceLeverArmsDataGridView)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this._weightsTopPanel.SuspendLayout();
            this._weightsGroupBox.SuspendLayout();
            this._fuelGroupBox.SuspendLayout();
            this._saveButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pictureGroupBox
            // 
            this._pictureGroupBox.Controls.Add(this._aircraftImagePictureBox);
            this._pictureGroupBox.Controls.Add(this._imageButton);
            this._pictureGroupBox.Location = new System.Drawing.Point(371, 24);
            this._pictureGroupBox.Name = "_pictureGroupBox";
            this._pictureGroupBox.Size = new System.Drawing.Size(312, 263);
            this._pictureGroupBox.TabIndex = 9;
            this._pictureGroupBox.TabStop = false;
            this._pictureGroupBox.Text = "Aircraft Picture";
            // 
            // _aircraftImagePictureBox
            // 
            this._aircraftImagePictureBox.BackColor = System.Drawing.Color.White;
            this._aircraftImagePictureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._aircraftImagePictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._aircraftImagePictureBox.Location = new System.Drawing.Point(3, 16);
            this._aircraftImagePictureBox.Name = "_aircraftImagePictureBox";
            this._aircraftImagePictureBox.Size = new System.Drawing.Size(306, 215);
            this._aircraftImagePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this._aircraftImagePictureBox.TabIndex = 8;
            this._aircraftImagePictureBox.TabStop = false;
            // 
            // _imageButton
            // 
            this._imageButton.Controls.Add(this._btnBrowseForAircraftImage);
            this._imageButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._imageButton.Location = new System.Drawing.Point(3, 231);
            this._imageButton.Name = "_imageButton";
            this._imageButton.Size = new System.Drawing.Size(306, 29);
            this._imageButton.TabIndex = 9;
            // 
            // _btnBrowseForAircraftImage
            // 
            this._btnBrowseForAircraftImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._btnBrowseForAircraftImage.Location = new System.Drawing.Point(228, 3);
            this._btnBrowseForAircraftImage.Name = "_btnBrowseForAircraftImage";
            this._btnBrowseForAircraftImage.Size = new System.Drawing.Size(75, 23);
            this._btnBrowseForAircraftImage.TabIndex = 0;
            this._btnBrowseForAircraftImage.Text = "Browse";
            this._btnBrowseForAircraftImage.UseVisualStyleBackColor = true;
            this._btnBrowseForAircraftImage.Click += new System.EventHandler(this._btnBrowseForAircraftImage_Click);
            // 
            // _btnSave
            // 
            this._btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._btnSave.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this._btnSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._btnSave.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnSave.ForeColor = System.Drawing.SystemColors.WindowText;
            this._btnSave.Location = new System.Drawing.Point(638, 3);
            this._btnSave.Name = "_btnSave";
            this._btnSave.Size = new System.Drawing.Size(75, 23);
            this._btnSave.TabIndex = 18;
            this._btnSave.Text = "Save";
            this._btnSave.UseVisualStyleBackColor = false;
            this._btnSave.Click += new System.EventHandler(this._btnSave_Click);
            // 
            // _tabControl
            // 
            this._tabControl.Controls.Add(this._aircraftInfoTabPage);
            this._tabControl.Controls.Add(this._weightAndBalanceTabPage);
            this._tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tabControl.Location = new System.Drawing.Point(0, 0);
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            this._tabControl.Size = new System.Drawing.Size(716, 538);
            this._tabControl.TabIndex = 21;
            // 
            // _aircraftInfoTabPage
            // 
            this._aircraftInfoTabPage.Controls.Add(this._lblRateOfClimbUnit);
            this._aircraftInfoTabPage.Controls.Add(this._txtRateOfClimb);
            this._aircraftInfoTabPage.Controls.Add(this._lblRateOfClimb);
            this._aircraftInfoTabPage.Controls.Add(this._speedsGroupBox);
            this._aircraftInfoTabPage.Controls.Add(this._txtRegistration);
            this._aircraftInfoTabPage.Controls.Add(this._lblRegistration);
            this._aircraftInfoTabPage.Controls.Add(this._txtManufacturer);
            this._aircraftInfoTabPage.Controls.Add(this._txtModel);
            this._aircraftInfoTabPage.Controls.Add(this._txtYear);
            this._aircraftInfoTabPage.Controls.Add(this._lblManufacture);
            this._aircraftInfoTabPage.Controls.Add(this._lblModel);
            this._aircraftInfoTabPage.Controls.Add(this._lblYear);
            this._aircraftInfoTabPage.Controls.Add(this._pictureGroupBox);
            this._aircraftInfoTabPage.Location = new System.Drawing.Point(4, 22);
            this._aircraftInfoTabPage.Name = "_aircraftInfoTabPage";
            this._aircraftInfoTabPage.Padding = new System.Windows.Forms.Padding(3);
            this._aircraftInfoTabPage.Size = new System.Drawing.Size(708, 512);
            this._aircraftInfoTabPage.TabIndex = 0;
            this._aircraftInfoTabPage.Text = "Aircraft Details";
            this._aircraftInfoTabPage.UseVisualStyleBackColor = true;
            // 
            // _lblRateOfClimbUnit
            // 
            this._lblRateOfClimbUnit.BackColor = System.Drawing.Color.Transparent;
            this._lblRateOfClimbUnit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblRateOfClimbUnit.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblRateOfClimbUnit.Location = new System.Drawing.Point(252, 126);
            this._lblRateOfClimbUnit.Name = "_lblRateOfClimbUnit";
            this._lblRateOfClimbUnit.Size = new System.Drawing.Size(49, 18);
            this._lblRateOfClimbUnit.SuppressAutomaticVocab = true;
            this._lblRateOfClimbUnit.TabIndex = 19;
            this._lblRateOfClimbUnit.Text = "ft/min";
            this._lblRateOfClimbUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _txtRateOfClimb
            // 
            this._txtRateOfClimb.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.Numeric;
            this._txtRateOfClimb.BackColor = System.Drawing.Color.Transparent;
            this._txtRateOfClimb.FormatString = "0";
            this._txtRateOfClimb.HasError = false;
            this._txtRateOfClimb.IsHtmlVisible = true;
            this._txtRateOfClimb.Location = new System.Drawing.Point(152, 126);
            this._txtRateOfClimb.Margin = new System.Windows.Forms.Padding(0);
            this._txtRateOfClimb.MaximumSize = new System.Drawing.Size(1024, 20);
            this._txtRateOfClimb.MinimumSize = new System.Drawing.Size(63, 20);
            this._txtRateOfClimb.Name = "_txtRateOfClimb";
            this._txtRateOfClimb.ReadOnly = false;
            this._txtRateOfClimb.Size = new System.Drawing.Size(97, 20);
            this._txtRateOfClimb.TabIndex = 12;
            this._txtRateOfClimb.Units = Garvelin.Components.Common.SpeedUnit.FeetPerMinute;
            // 
            // _lblRateOfClimb
            // 
            this._lblRateOfClimb.BackColor = System.Drawing.Color.Transparent;
            this._lblRateOfClimb.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblRateOfClimb.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblRateOfClimb.Location = new System.Drawing.Point(49, 127);
            this._lblRateOfClimb.Name = "_lblRateOfClimb";
            this._lblRateOfClimb.Size = new System.Drawing.Size(97, 16);
            this._lblRateOfClimb.TabIndex = 11;
            this._lblRateOfClimb.Text = "Rate of Climb:";
            this._lblRateOfClimb.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _speedsGroupBox
            // 
            this._speedsGroupBox.Controls.Add(this._lblSpeedUnits);
            this._speedsGroupBox.Controls.Add(this._cmbSpeedUnits);
            this._speedsGroupBox.Controls.Add(this._txtBestClimbSpeed);
            this._speedsGroupBox.Controls.Add(this._lblBestClimbSpeed);
            this._speedsGroupBox.Controls.Add(this._txtSpeedNeverExceed);
            this._speedsGroupBox.Controls.Add(this._lblSpeedNeverExceed);
            this._speedsGroupBox.Controls.Add(this._txtCruiseSpeed);
            this._speedsGroupBox.Controls.Add(this._lblCruiseSpeed);
            this._speedsGroupBox.Location = new System.Drawing.Point(22, 176);
            this._speedsGroupBox.Name = "_speedsGroupBox";
            this._speedsGroupBox.Size = new System.Drawing.Size(252, 132);
            this._speedsGroupBox.TabIndex = 10;
            this._speedsGroupBox.TabStop = false;
            this._speedsGroupBox.Text = "Speeds";
            // 
            // _lblSpeedUnits
            // 
            this._lblSpeedUnits.BackColor = System.Drawing.Color.Transparent;
            this._lblSpeedUnits.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblSpeedUnits.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblSpeedUnits.Location = new System.Drawing.Point(7, 19);
            this._lblSpeedUnits.Name = "_lblSpeedUnits";
            this._lblSpeedUnits.Size = new System.Drawing.Size(131, 18);
            this._lblSpeedUnits.TabIndex = 7;
            this._lblSpeedUnits.Text = "Speed Units:";
            this._lblSpeedUnits.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _cmbSpeedUnits
            // 
            this._cmbSpeedUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cmbSpeedUnits.FormattingEnabled = true;
            this._cmbSpeedUnits.Location = new System.Drawing.Point(144, 19);
            this._cmbSpeedUnits.Name = "_cmbSpeedUnits";
            this._cmbSpeedUnits.Size = new System.Drawing.Size(100, 21);
            this._cmbSpeedUnits.TabIndex = 6;
            // 
            // _txtBestClimbSpeed
            // 
            this._txtBestClimbSpeed.AllowedCharactersRegex = null;
            this._txtBestClimbSpeed.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.Numeric;
            this._txtBestClimbSpeed.BackColor = System.Drawing.Color.White;
            this._txtBestClimbSpeed.FontOverride = false;
            this._txtBestClimbSpeed.HasError = false;
            this._txtBestClimbSpeed.IsHtmlVisible = true;
            this._txtBestClimbSpeed.Location = new System.Drawing.Point(144, 72);
            this._txtBestClimbSpeed.Name = "_txtBestClimbSpeed";
            this._txtBestClimbSpeed.Size = new System.Drawing.Size(100, 20);
            this._txtBestClimbSpeed.TabIndex = 5;
            this._txtBestClimbSpeed.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _lblBestClimbSpeed
            // 
            this._lblBestClimbSpeed.BackColor = System.Drawing.Color.Transparent;
            this._lblBestClimbSpeed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblBestClimbSpeed.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblBestClimbSpeed.Location = new System.Drawing.Point(7, 72);
            this._lblBestClimbSpeed.Name = "_lblBestClimbSpeed";
            this._lblBestClimbSpeed.Size = new System.Drawing.Size(131, 18);
            this._lblBestClimbSpeed.TabIndex = 4;
            this._lblBestClimbSpeed.Text = "Best Climb Speed:";
            this._lblBestClimbSpeed.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _txtSpeedNeverExceed
            // 
            this._txtSpeedNeverExceed.AllowedCharactersRegex = null;
            this._txtSpeedNeverExceed.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.Numeric;
            this._txtSpeedNeverExceed.BackColor = System.Drawing.Color.White;
            this._txtSpeedNeverExceed.FontOverride = false;
            this._txtSpeedNeverExceed.HasError = false;
            this._txtSpeedNeverExceed.IsHtmlVisible = true;
            this._txtSpeedNeverExceed.Location = new System.Drawing.Point(144, 98);
            this._txtSpeedNeverExceed.Name = "_txtSpeedNeverExceed";
            this._txtSpeedNeverExceed.Size = new System.Drawing.Size(100, 20);
            this._txtSpeedNeverExceed.TabIndex = 3;
            this._txtSpeedNeverExceed.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _lblSpeedNeverExceed
            // 
            this._lblSpeedNeverExceed.BackColor = System.Drawing.Color.Transparent;
            this._lblSpeedNeverExceed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblSpeedNeverExceed.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblSpeedNeverExceed.Location = new System.Drawing.Point(7, 98);
            this._lblSpeedNeverExceed.Name = "_lblSpeedNeverExceed";
            this._lblSpeedNeverExceed.Size = new System.Drawing.Size(131, 18);
            this._lblSpeedNeverExceed.TabIndex = 2;
            this._lblSpeedNeverExceed.Text = "Never Exceed (Vne):";
            this._lblSpeedNeverExceed.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _txtCruiseSpeed
            // 
            this._txtCruiseSpeed.AllowedCharactersRegex = null;
            this._txtCruiseSpeed.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.Numeric;
            this._txtCruiseSpeed.BackColor = System.Drawing.Color.White;
            this._txtCruiseSpeed.FontOverride = false;
            this._txtCruiseSpeed.HasError = false;
            this._txtCruiseSpeed.IsHtmlVisible = true;
            this._txtCruiseSpeed.Location = new System.Drawing.Point(144, 46);
            this._txtCruiseSpeed.Name = "_txtCruiseSpeed";
            this._txtCruiseSpeed.Size = new System.Drawing.Size(100, 20);
            this._txtCruiseSpeed.TabIndex = 1;
            this._txtCruiseSpeed.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _lblCruiseSpeed
            // 
            this._lblCruiseSpeed.BackColor = System.Drawing.Color.Transparent;
            this._lblCruiseSpeed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblCruiseSpeed.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblCruiseSpeed.Location = new System.Drawing.Point(7, 46);
            this._lblCruiseSpeed.Name = "_lblCruiseSpeed";
            this._lblCruiseSpeed.Size = new System.Drawing.Size(131, 18);
            this._lblCruiseSpeed.TabIndex = 0;
            this._lblCruiseSpeed.Text = "Cruise Speed:";
            this._lblCruiseSpeed.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _txtRegistration
            // 
            this._txtRegistration.AllowedCharactersRegex = null;
            this._txtRegistration.BackColor = System.Drawing.Color.White;
            this._txtRegistration.FontOverride = false;
            this._txtRegistration.HasError = false;
            this._txtRegistration.IsHtmlVisible = true;
            this._txtRegistration.Location = new System.Drawing.Point(152, 22);
            this._txtRegistration.Name = "_txtRegistration";
            this._txtRegistration.Size = new System.Drawing.Size(97, 20);
            this._txtRegistration.TabIndex = 0;
            this._txtRegistration.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _lblRegistration
            // 
            this._lblRegistration.BackColor = System.Drawing.Color.Transparent;
            this._lblRegistration.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblRegistration.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblRegistration.Location = new System.Drawing.Point(46, 24);
            this._lblRegistration.Name = "_lblRegistration";
            this._lblRegistration.Size = new System.Drawing.Size(100, 15);
            this._lblRegistration.TabIndex = 1;
            this._lblRegistration.Text = "Registration:";
            this._lblRegistration.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _txtManufacturer
            // 
            this._txtManufacturer.AllowedCharactersRegex = null;
            this._txtManufacturer.BackColor = System.Drawing.Color.White;
            this._txtManufacturer.FontOverride = false;
            this._txtManufacturer.HasError = false;
            this._txtManufacturer.IsHtmlVisible = true;
            this._txtManufacturer.Location = new System.Drawing.Point(152, 48);
            this._txtManufacturer.Name = "_txtManufacturer";
            this._txtManufacturer.Size = new System.Drawing.Size(97, 20);
            this._txtManufacturer.TabIndex = 2;
            this._txtManufacturer.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _txtModel
            // 
            this._txtModel.AllowedCharactersRegex = null;
            this._txtModel.BackColor = System.Drawing.Color.White;
            this._txtModel.FontOverride = false;
            this._txtModel.HasError = false;
            this._txtModel.IsHtmlVisible = true;
            this._txtModel.Location = new System.Drawing.Point(152, 74);
            this._txtModel.Name = "_txtModel";
            this._txtModel.Size = new System.Drawing.Size(97, 20);
            this._txtModel.TabIndex = 3;
            this._txtModel.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _txtYear
            // 
            this._txtYear.AllowedCharactersRegex = null;
            this._txtYear.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.Numeric;
            this._txtYear.BackColor = System.Drawing.Color.White;
            this._txtYear.FontOverride = false;
            this._txtYear.HasError = false;
            this._txtYear.IsHtmlVisible = true;
            this._txtYear.Location = new System.Drawing.Point(152, 100);
            this._txtYear.Name = "_txtYear";
            this._txtYear.Size = new System.Drawing.Size(97, 20);
            this._txtYear.TabIndex = 4;
            this._txtYear.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _lblManufacture
            // 
            this._lblManufacture.BackColor = System.Drawing.Color.Transparent;
            this._lblManufacture.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblManufacture.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblManufacture.Location = new System.Drawing.Point(46, 48);
            this._lblManufacture.Name = "_lblManufacture";
            this._lblManufacture.Size = new System.Drawing.Size(100, 15);
            this._lblManufacture.TabIndex = 5;
            this._lblManufacture.Text = "Manufacture:";
            this._lblManufacture.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _lblModel
            // 
            this._lblModel.BackColor = System.Drawing.Color.Transparent;
            this._lblModel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblModel.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblModel.Location = new System.Drawing.Point(46, 76);
            this._lblModel.Name = "_lblModel";
            this._lblModel.Size = new System.Drawing.Size(100, 15);
            this._lblModel.TabIndex = 6;
            this._lblModel.Text = "Model:";
            this._lblModel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _lblYear
            // 
            this._lblYear.BackColor = System.Drawing.Color.Transparent;
            this._lblYear.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblYear.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblYear.Location = new System.Drawing.Point(46, 102);
            this._lblYear.Name = "_lblYear";
            this._lblYear.Size = new System.Drawing.Size(100, 15);
            this._lblYear.TabIndex = 7;
            this._lblYear.Text = "Year:";
            this._lblYear.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _weightAndBalanceTabPage
            // 
            this._weightAndBalanceTabPage.Controls.Add(this.panel1);
            this._weightAndBalanceTabPage.Controls.Add(this._weightsTopPanel);
            this._weightAndBalanceTabPage.Location = new System.Drawing.Point(4, 22);
            this._weightAndBalanceTabPage.Name = "_weightAndBalanceTabPage";
            this._weightAndBalanceTabPage.Padding = new System.Windows.Forms.Padding(3);
            this._weightAndBalanceTabPage.Size = new System.Drawing.Size(708, 512);
            this._weightAndBalanceTabPage.TabIndex = 1;
            this._weightAndBalanceTabPage.Text = "Weights and CofG";
            this._weightAndBalanceTabPage.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._weightBalanceLeverArmsDataGridView);
            this.panel1.Controls.Add(this.toolStrip1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 391);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(702, 118);
            this.panel1.TabIndex = 23;
            // 
            // _weightBalanceLeverArmsDataGridView
            // 
            this._weightBalanceLeverArmsDataGridView.AllowUserToAddRows = false;
            this._weightBalanceLeverArmsDataGridView.AllowUserToDeleteRows = false;
            this._weightBalanceLeverArmsDataGridView.AllowUserToResizeRows = false;
            this._weightBalanceLeverArmsDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this._weightBalanceLeverArmsDataGridView.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_weightBalanceLeverArmsDataGridView.BackgroundImage")));
            this._weightBalanceLeverArmsDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._weightBalanceLeverArmsDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this._weightBalanceLeverArmsDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this._weightBalanceLeverArmsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.Transparent;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(145)))), ((int)(((byte)(177)))), ((int)(((byte)(223)))));
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this._weightBalanceLeverArmsDataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this._weightBalanceLeverArmsDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._weightBalanceLeverArmsDataGridView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._weightBalanceLeverArmsDataGridView.Location = new System.Drawing.Point(24, 0);
            this._weightBalanceLeverArmsDataGridView.Name = "_weightBalanceLeverArmsDataGridView";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this._weightBalanceLeverArmsDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.Transparent;
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(145)))), ((int)(((byte)(177)))), ((int)(((byte)(223)))));
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            this._weightBalanceLeverArmsDataGridView.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this._weightBalanceLeverArmsDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._weightBalanceLeverArmsDataGridView.Size = new System.Drawing.Size(678, 118);
            this._weightBalanceLeverArmsDataGridView.TabIndex = 19;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Left;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._btnAddWeightBalanceLeverArm,
            this._btnDeleteWeightBalanceLeverArm});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(24, 118);
            this.toolStrip1.TabIndex = 20;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // _btnAddWeightBalanceLeverArm
            // 
            this._btnAddWeightBalanceLeverArm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._btnAddWeightBalanceLeverArm.Font = new System.Drawing.Font("Impact", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnAddWeightBalanceLeverArm.Image = ((System.Drawing.Image)(resources.GetObject("_btnAddWeightBalanceLeverArm.Image")));
            this._btnAddWeightBalanceLeverArm.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnAddWeightBalanceLeverArm.Name = "_btnAddWeightBalanceLeverArm";
            this._btnAddWeightBalanceLeverArm.Size = new System.Drawing.Size(21, 21);
            this._btnAddWeightBalanceLeverArm.Text = "+";
            this._btnAddWeightBalanceLeverArm.Click += new System.EventHandler(this._btnAddWeightBalanceLeverArm_Click);
            // 
            // _btnDeleteWeightBalanceLeverArm
            // 
            this._btnDeleteWeightBalanceLeverArm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._btnDeleteWeightBalanceLeverArm.Font = new System.Drawing.Font("Impact", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnDeleteWeightBalanceLeverArm.Image = ((System.Drawing.Image)(resources.GetObject("_btnDeleteWeightBalanceLeverArm.Image")));
            this._btnDeleteWeightBalanceLeverArm.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnDeleteWeightBalanceLeverArm.Name = "_btnDeleteWeightBalanceLeverArm";
            this._btnDeleteWeightBalanceLeverArm.Size = new System.Drawing.Size(21, 21);
            this._btnDeleteWeightBalanceLeverArm.Text = "-";
            this._btnDeleteWeightBalanceLeverArm.Click += new System.EventHandler(this._btnDeleteWeightBalanceLeverArm_Click);
            // 
            // _weightsTopPanel
            // 
            this._weightsTopPanel.Controls.Add(this._weightsGroupBox);
            this._weightsTopPanel.Controls.Add(this._fuelGroupBox);
            this._weightsTopPanel.Controls.Add(this._weightAndBalanceGraph);
            this._weightsTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this._weightsTopPanel.Location = new System.Drawing.Point(3, 3);
            this._weightsTopPanel.Name = "_weightsTopPanel";
            this._weightsTopPanel.Padding = new System.Windows.Forms.Padding(5);
            this._weightsTopPanel.Size = new System.Drawing.Size(702, 388);
            this._weightsTopPanel.TabIndex = 21;
            // 
            // _weightsGroupBox
            // 
            this._weightsGroupBox.Controls.Add(this._txtEmptyWeight);
            this._weightsGroupBox.Controls.Add(this._lblMaxTakeoffWeight);
            this._weightsGroupBox.Controls.Add(this._txtEmptyCofG);
            this._weightsGroupBox.Controls.Add(this._txtMaxTakeoffWeight);
            this._weightsGroupBox.Controls.Add(this._lblEmptyCofG);
            this._weightsGroupBox.Controls.Add(this._lblEmptyWeight);
            this._weightsGroupBox.Controls.Add(this._lblLowestCentreOfGravityAtMaxWeight);
            this._weightsGroupBox.Controls.Add(this._txtCentreOfGravityMax);
            this._weightsGroupBox.Controls.Add(this._txtLowestCentreOfGravityAtMaxWeight);
            this._weightsGroupBox.Controls.Add(this._lblCentreOfGravityMax);
            this._weightsGroupBox.Controls.Add(this._lblMaxWeightAtLowestCentreOfGravity);
            this._weightsGroupBox.Controls.Add(this._txtCentreOfGravityMin);
            this._weightsGroupBox.Controls.Add(this._txtMaxWeightAtLowestCentreOfGravity);
            this._weightsGroupBox.Controls.Add(this._lblCentreOfGravityMin);
            this._weightsGroupBox.Location = new System.Drawing.Point(17, 11);
            this._weightsGroupBox.Name = "_weightsGroupBox";
            this._weightsGroupBox.Size = new System.Drawing.Size(270, 208);
            this._weightsGroupBox.TabIndex = 72;
            this._weightsGroupBox.TabStop = false;
            this._weightsGroupBox.Text = "Weight";
            // 
            // _txtEmptyWeight
            // 
            this._txtEmptyWeight.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
            this._txtEmptyWeight.BackColor = System.Drawing.Color.Transparent;
            this._txtEmptyWeight.FormatString = "0.#";
            this._txtEmptyWeight.HasError = false;
            this._txtEmptyWeight.IsHtmlVisible = true;
            this._txtEmptyWeight.Location = new System.Drawing.Point(161, 19);
            this._txtEmptyWeight.Margin = new System.Windows.Forms.Padding(0);
            this._txtEmptyWeight.MaximumSize = new System.Drawing.Size(1024, 20);
            this._txtEmptyWeight.MinimumSize = new System.Drawing.Size(63, 20);
            this._txtEmptyWeight.Name = "_txtEmptyWeight";
            this._txtEmptyWeight.ReadOnly = false;
            this._txtEmptyWeight.ShowUnits = true;
            this._txtEmptyWeight.Size = new System.Drawing.Size(102, 20);
            this._txtEmptyWeight.TabIndex = 10;
            this._txtEmptyWeight.Units = Garvelin.Components.Common.WeightUnit.Kilograms;
            this._txtEmptyWeight.ValueChanged += new System.EventHandler(this.GraphTextField_TextChanged);
            // 
            // _lblMaxTakeoffWeight
            // 
            this._lblMaxTakeoffWeight.BackColor = System.Drawing.Color.Transparent;
            this._lblMaxTakeoffWeight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblMaxTakeoffWeight.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblMaxTakeoffWeight.Location = new System.Drawing.Point(26, 74);
            this._lblMaxTakeoffWeight.Name = "_lblMaxTakeoffWeight";
            this._lblMaxTakeoffWeight.Size = new System.Drawing.Size(129, 17);
            this._lblMaxTakeoffWeight.TabIndex = 13;
            this._lblMaxTakeoffWeight.Text = "MTOW:";
            this._lblMaxTakeoffWeight.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _txtEmptyCofG
            // 
            this._txtEmptyCofG.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
            this._txtEmptyCofG.BackColor = System.Drawing.Color.Transparent;
            this._txtEmptyCofG.FormatString = "0.#";
            this._txtEmptyCofG.HasError = false;
            this._txtEmptyCofG.IsHtmlVisible = true;
            this._txtEmptyCofG.Location = new System.Drawing.Point(161, 45);
            this._txtEmptyCofG.Margin = new System.Windows.Forms.Padding(0);
            this._txtEmptyCofG.MaximumSize = new System.Drawing.Size(1024, 20);
            this._txtEmptyCofG.MinimumSize = new System.Drawing.Size(63, 20);
            this._txtEmptyCofG.Name = "_txtEmptyCofG";
            this._txtEmptyCofG.ReadOnly = false;
            this._txtEmptyCofG.ShowUnits = true;
            this._txtEmptyCofG.Size = new System.Drawing.Size(102, 20);
            this._txtEmptyCofG.TabIndex = 20;
            this._txtEmptyCofG.Units = Garvelin.Components.Common.DistanceUnit.Inches;
            // 
            // _txtMaxTakeoffWeight
            // 
            this._txtMaxTakeoffWeight.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
            this._txtMaxTakeoffWeight.BackColor = System.Drawing.Color.Transparent;
            this._txtMaxTakeoffWeight.FormatString = "0.#";
            this._txtMaxTakeoffWeight.HasError = false;
            this._txtMaxTakeoffWeight.IsHtmlVisible = true;
            this._txtMaxTakeoffWeight.Location = new System.Drawing.Point(161, 71);
            this._txtMaxTakeoffWeight.Margin = new System.Windows.Forms.Padding(0);
            this._txtMaxTakeoffWeight.MaximumSize = new System.Drawing.Size(1024, 20);
            this._txtMaxTakeoffWeight.MinimumSize = new System.Drawing.Size(63, 20);
            this._txtMaxTakeoffWeight.Name = "_txtMaxTakeoffWeight";
            this._txtMaxTakeoffWeight.ReadOnly = false;
            this._txtMaxTakeoffWeight.ShowUnits = true;
            this._txtMaxTakeoffWeight.Size = new System.Drawing.Size(102, 20);
            this._txtMaxTakeoffWeight.TabIndex = 30;
            this._txtMaxTakeoffWeight.Units = Garvelin.Components.Common.WeightUnit.Kilograms;
            this._txtMaxTakeoffWeight.ValueChanged += new System.EventHandler(this.GraphTextField_TextChanged);
            // 
            // _lblEmptyCofG
            // 
            this._lblEmptyCofG.BackColor = System.Drawing.Color.Transparent;
            this._lblEmptyCofG.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblEmptyCofG.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblEmptyCofG.Location = new System.Drawing.Point(26, 48);
            this._lblEmptyCofG.Name = "_lblEmptyCofG";
            this._lblEmptyCofG.Size = new System.Drawing.Size(129, 17);
            this._lblEmptyCofG.TabIndex = 30;
            this._lblEmptyCofG.Text = "Empty CofG Arm:";
            this._lblEmptyCofG.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _lblEmptyWeight
            // 
            this._lblEmptyWeight.BackColor = System.Drawing.Color.Transparent;
            this._lblEmptyWeight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblEmptyWeight.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblEmptyWeight.Location = new System.Drawing.Point(23, 22);
            this._lblEmptyWeight.Name = "_lblEmptyWeight";
            this._lblEmptyWeight.Size = new System.Drawing.Size(132, 17);
            this._lblEmptyWeight.TabIndex = 11;
            this._lblEmptyWeight.Text = "Empty Weight:";
            this._lblEmptyWeight.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _lblLowestCentreOfGravityAtMaxWeight
            // 
            this._lblLowestCentreOfGravityAtMaxWeight.Location = new System.Drawing.Point(23, 178);
            this._lblLowestCentreOfGravityAtMaxWeight.Name = "_lblLowestCentreOfGravityAtMaxWeight";
            this._lblLowestCentreOfGravityAtMaxWeight.Size = new System.Drawing.Size(132, 17);
            this._lblLowestCentreOfGravityAtMaxWeight.TabIndex = 28;
            this._lblLowestCentreOfGravityAtMaxWeight.Text = "Min CofG at Max Weight:";
            this._lblLowestCentreOfGravityAtMaxWeight.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _txtCentreOfGravityMax
            // 
            this._txtCentreOfGravityMax.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
            this._txtCentreOfGravityMax.BackColor = System.Drawing.Color.Transparent;
            this._txtCentreOfGravityMax.FormatString = "0.#";
            this._txtCentreOfGravityMax.HasError = false;
            this._txtCentreOfGravityMax.IsHtmlVisible = true;
            this._txtCentreOfGravityMax.Location = new System.Drawing.Point(161, 97);
            this._txtCentreOfGravityMax.Margin = new System.Windows.Forms.Padding(0);
            this._txtCentreOfGravityMax.MaximumSize = new System.Drawing.Size(1024, 20);
            this._txtCentreOfGravityMax.MinimumSize = new System.Drawing.Size(63, 20);
            this._txtCentreOfGravityMax.Name = "_txtCentreOfGravityMax";
            this._txtCentreOfGravityMax.ReadOnly = false;
            this._txtCentreOfGravityMax.ShowUnits = true;
            this._txtCentreOfGravityMax.Size = new System.Drawing.Size(102, 20);
            this._txtCentreOfGravityMax.TabIndex = 40;
            this._txtCentreOfGravityMax.Units = Garvelin.Components.Common.DistanceUnit.Inches;
            this._txtCentreOfGravityMax.ValueChanged += new System.EventHandler(this.GraphTextField_TextChanged);
            // 
            // _txtLowestCentreOfGravityAtMaxWeight
            // 
            this._txtLowestCentreOfGravityAtMaxWeight.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
            this._txtLowestCentreOfGravityAtMaxWeight.BackColor = System.Drawing.Color.Transparent;
            this._txtLowestCentreOfGravityAtMaxWeight.FormatString = "0.#";
            this._txtLowestCentreOfGravityAtMaxWeight.HasError = false;
            this._txtLowestCentreOfGravityAtMaxWeight.IsHtmlVisible = true;
            this._txtLowestCentreOfGravityAtMaxWeight.Location = new System.Drawing.Point(161, 175);
            this._txtLowestCentreOfGravityAtMaxWeight.Margin = new System.Windows.Forms.Padding(0);
            this._txtLowestCentreOfGravityAtMaxWeight.MaximumSize = new System.Drawing.Size(1024, 20);
            this._txtLowestCentreOfGravityAtMaxWeight.MinimumSize = new System.Drawing.Size(63, 20);
            this._txtLowestCentreOfGravityAtMaxWeight.Name = "_txtLowestCentreOfGravityAtMaxWeight";
            this._txtLowestCentreOfGravityAtMaxWeight.ReadOnly = false;
            this._txtLowestCentreOfGravityAtMaxWeight.ShowUnits = true;
            this._txtLowestCentreOfGravityAtMaxWeight.Size = new System.Drawing.Size(102, 20);
            this._txtLowestCentreOfGravityAtMaxWeight.TabIndex = 70;
            this._txtLowestCentreOfGravityAtMaxWeight.Units = Garvelin.Components.Common.DistanceUnit.Inches;
            this._txtLowestCentreOfGravityAtMaxWeight.ValueChanged += new System.EventHandler(this.GraphTextField_TextChanged);
            // 
            // _lblCentreOfGravityMax
            // 
            this._lblCentreOfGravityMax.Location = new System.Drawing.Point(23, 100);
            this._lblCentreOfGravityMax.Name = "_lblCentreOfGravityMax";
            this._lblCentreOfGravityMax.Size = new System.Drawing.Size(132, 17);
            this._lblCentreOfGravityMax.TabIndex = 22;
            this._lblCentreOfGravityMax.Text = "Max Centre of Gravity:";
            this._lblCentreOfGravityMax.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _lblMaxWeightAtLowestCentreOfGravity
            // 
            this._lblMaxWeightAtLowestCentreOfGravity.Location = new System.Drawing.Point(23, 152);
            this._lblMaxWeightAtLowestCentreOfGravity.Name = "_lblMaxWeightAtLowestCentreOfGravity";
            this._lblMaxWeightAtLowestCentreOfGravity.Size = new System.Drawing.Size(132, 17);
            this._lblMaxWeightAtLowestCentreOfGravity.TabIndex = 26;
            this._lblMaxWeightAtLowestCentreOfGravity.Text = "Max Weight at Min CofG:";
            this._lblMaxWeightAtLowestCentreOfGravity.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _txtCentreOfGravityMin
            // 
            this._txtCentreOfGravityMin.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
            this._txtCentreOfGravityMin.BackColor = System.Drawing.Color.Transparent;
            this._txtCentreOfGravityMin.FormatString = "0.#";
            this._txtCentreOfGravityMin.HasError = false;
            this._txtCentreOfGravityMin.IsHtmlVisible = true;
            this._txtCentreOfGravityMin.Location = new System.Drawing.Point(161, 123);
            this._txtCentreOfGravityMin.Margin = new System.Windows.Forms.Padding(0);
            this._txtCentreOfGravityMin.MaximumSize = new System.Drawing.Size(1024, 20);
            this._txtCentreOfGravityMin.MinimumSize = new System.Drawing.Size(63, 20);
            this._txtCentreOfGravityMin.Name = "_txtCentreOfGravityMin";
            this._txtCentreOfGravityMin.ReadOnly = false;
            this._txtCentreOfGravityMin.ShowUnits = true;
            this._txtCentreOfGravityMin.Size = new System.Drawing.Size(102, 20);
            this._txtCentreOfGravityMin.TabIndex = 50;
            this._txtCentreOfGravityMin.Units = Garvelin.Components.Common.DistanceUnit.Inches;
            this._txtCentreOfGravityMin.ValueChanged += new System.EventHandler(this.GraphTextField_TextChanged);
            // 
            // _txtMaxWeightAtLowestCentreOfGravity
            // 
            this._txtMaxWeightAtLowestCentreOfGravity.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
            this._txtMaxWeightAtLowestCentreOfGravity.BackColor = System.Drawing.Color.Transparent;
            this._txtMaxWeightAtLowestCentreOfGravity.FormatString = "0.#";
            this._txtMaxWeightAtLowestCentreOfGravity.HasError = false;
            this._txtMaxWeightAtLowestCentreOfGravity.IsHtmlVisible = true;
            this._txtMaxWeightAtLowestCentreOfGravity.Location = new System.Drawing.Point(161, 149);
            this._txtMaxWeightAtLowestCentreOfGravity.Margin = new System.Windows.Forms.Padding(0);
            this._txtMaxWeightAtLowestCentreOfGravity.MaximumSize = new System.Drawing.Size(1024, 20);
            this._txtMaxWeightAtLowestCentreOfGravity.MinimumSize = new System.Drawing.Size(63, 20);
            this._txtMaxWeightAtLowestCentreOfGravity.Name = "_txtMaxWeightAtLowestCentreOfGravity";
            this._txtMaxWeightAtLowestCentreOfGravity.ReadOnly = false;
            this._txtMaxWeightAtLowestCentreOfGravity.ShowUnits = true;
            this._txtMaxWeightAtLowestCentreOfGravity.Size = new System.Drawing.Size(102, 20);
            this._txtMaxWeightAtLowestCentreOfGravity.TabIndex = 60;
            this._txtMaxWeightAtLowestCentreOfGravity.Units = Garvelin.Components.Common.WeightUnit.Kilograms;
            this._txtMaxWeightAtLowestCentreOfGravity.ValueChanged += new System.EventHandler(this.GraphTextField_TextChanged);
            // 
            // _lblCentreOfGravityMin
            // 
            this._lblCentreOfGravityMin.Location = new System.Drawing.Point(26, 126);
            this._lblCentreOfGravityMin.Name = "_lblCentreOfGravityMin";
            this._lblCentreOfGravityMin.Size = new System.Drawing.Size(129, 17);
            this._lblCentreOfGravityMin.TabIndex = 24;
            this._lblCentreOfGravityMin.Text = "Min Centre of Gravity:";
            this._lblCentreOfGravityMin.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _fuelGroupBox
            // 
            this._fuelGroupBox.Controls.Add(this._lblClimbFuelConsumptionUnits);
            this._fuelGroupBox.Controls.Add(this._lblCruiseFuelConsumptionUnits);
            this._fuelGroupBox.Controls.Add(this._lblMaxFuelUnits);
            this._fuelGroupBox.Controls.Add(this._txtFuelArm);
            this._fuelGroupBox.Controls.Add(this._lblFuelArm);
            this._fuelGroupBox.Controls.Add(this._txtClimbFuelConsumption);
            this._fuelGroupBox.Controls.Add(this._lblClimbFuelConsumption);
            this._fuelGroupBox.Controls.Add(this._txtCruiseFuelConsumption);
            this._fuelGroupBox.Controls.Add(this._lblCruiseFuelConsumption);
            this._fuelGroupBox.Controls.Add(this._lblFuelType);
            this._fuelGroupBox.Controls.Add(this._cmbFuelType);
            this._fuelGroupBox.Controls.Add(this._txtMaximumFuel);
            this._fuelGroupBox.Controls.Add(this._lblMaximumFuel);
            this._fuelGroupBox.Location = new System.Drawing.Point(17, 225);
            this._fuelGroupBox.Name = "_fuelGroupBox";
            this._fuelGroupBox.Size = new System.Drawing.Size(270, 155);
            this._fuelGroupBox.TabIndex = 71;
            this._fuelGroupBox.TabStop = false;
            this._fuelGroupBox.Text = "Fuel";
            // 
            // _lblClimbFuelConsumptionUnits
            // 
            this._lblClimbFuelConsumptionUnits.BackColor = System.Drawing.Color.Transparent;
            this._lblClimbFuelConsumptionUnits.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblClimbFuelConsumptionUnits.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblClimbFuelConsumptionUnits.Location = new System.Drawing.Point(236, 124);
            this._lblClimbFuelConsumptionUnits.Name = "_lblClimbFuelConsumptionUnits";
            this._lblClimbFuelConsumptionUnits.Size = new System.Drawing.Size(27, 18);
            this._lblClimbFuelConsumptionUnits.SuppressAutomaticVocab = true;
            this._lblClimbFuelConsumptionUnits.TabIndex = 21;
            this._lblClimbFuelConsumptionUnits.Text = "L";
            this._lblClimbFuelConsumptionUnits.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _lblCruiseFuelConsumptionUnits
            // 
            this._lblCruiseFuelConsumptionUnits.BackColor = System.Drawing.Color.Transparent;
            this._lblCruiseFuelConsumptionUnits.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblCruiseFuelConsumptionUnits.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblCruiseFuelConsumptionUnits.Location = new System.Drawing.Point(236, 98);
            this._lblCruiseFuelConsumptionUnits.Name = "_lblCruiseFuelConsumptionUnits";
            this._lblCruiseFuelConsumptionUnits.Size = new System.Drawing.Size(27, 18);
            this._lblCruiseFuelConsumptionUnits.SuppressAutomaticVocab = true;
            this._lblCruiseFuelConsumptionUnits.TabIndex = 20;
            this._lblCruiseFuelConsumptionUnits.Text = "L";
            this._lblCruiseFuelConsumptionUnits.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _lblMaxFuelUnits
            // 
            this._lblMaxFuelUnits.BackColor = System.Drawing.Color.Transparent;
            this._lblMaxFuelUnits.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblMaxFuelUnits.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblMaxFuelUnits.Location = new System.Drawing.Point(236, 46);
            this._lblMaxFuelUnits.Name = "_lblMaxFuelUnits";
            this._lblMaxFuelUnits.Size = new System.Drawing.Size(27, 18);
            this._lblMaxFuelUnits.SuppressAutomaticVocab = true;
            this._lblMaxFuelUnits.TabIndex = 18;
            this._lblMaxFuelUnits.Text = "L";
            this._lblMaxFuelUnits.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _txtFuelArm
            // 
            this._txtFuelArm.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
            this._txtFuelArm.BackColor = System.Drawing.Color.Transparent;
            this._txtFuelArm.FormatString = "0.#";
            this._txtFuelArm.HasError = false;
            this._txtFuelArm.IsHtmlVisible = true;
            this._txtFuelArm.Location = new System.Drawing.Point(144, 72);
            this._txtFuelArm.Margin = new System.Windows.Forms.Padding(0);
            this._txtFuelArm.MaximumSize = new System.Drawing.Size(1024, 20);
            this._txtFuelArm.MinimumSize = new System.Drawing.Size(63, 20);
            this._txtFuelArm.Name = "_txtFuelArm";
            this._txtFuelArm.ReadOnly = false;
            this._txtFuelArm.ShowUnits = true;
            this._txtFuelArm.Size = new System.Drawing.Size(122, 20);
            this._txtFuelArm.TabIndex = 17;
            this._txtFuelArm.Units = Garvelin.Components.Common.DistanceUnit.Inches;
            // 
            // _lblFuelArm
            // 
            this._lblFuelArm.BackColor = System.Drawing.Color.Transparent;
            this._lblFuelArm.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblFuelArm.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblFuelArm.Location = new System.Drawing.Point(7, 72);
            this._lblFuelArm.Name = "_lblFuelArm";
            this._lblFuelArm.Size = new System.Drawing.Size(131, 18);
            this._lblFuelArm.TabIndex = 16;
            this._lblFuelArm.Text = "Fuel Arm:";
            this._lblFuelArm.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _txtClimbFuelConsumption
            // 
            this._txtClimbFuelConsumption.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
            this._txtClimbFuelConsumption.BackColor = System.Drawing.Color.White;
            this._txtClimbFuelConsumption.HasError = false;
            this._txtClimbFuelConsumption.IsHtmlVisible = true;
            this._txtClimbFuelConsumption.Location = new System.Drawing.Point(144, 124);
            this._txtClimbFuelConsumption.Name = "_txtClimbFuelConsumption";
            this._txtClimbFuelConsumption.Size = new System.Drawing.Size(89, 20);
            this._txtClimbFuelConsumption.TabIndex = 15;
            this._txtClimbFuelConsumption.Units = Garvelin.Components.Common.VolumeUnit.Litres;
            // 
            // _lblClimbFuelConsumption
            // 
            this._lblClimbFuelConsumption.BackColor = System.Drawing.Color.Transparent;
            this._lblClimbFuelConsumption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblClimbFuelConsumption.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblClimbFuelConsumption.Location = new System.Drawing.Point(7, 124);
            this._lblClimbFuelConsumption.Name = "_lblClimbFuelConsumption";
            this._lblClimbFuelConsumption.Size = new System.Drawing.Size(131, 18);
            this._lblClimbFuelConsumption.TabIndex = 14;
            this._lblClimbFuelConsumption.Text = "Climb Fuel Consumption:";
            this._lblClimbFuelConsumption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _txtCruiseFuelConsumption
            // 
            this._txtCruiseFuelConsumption.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
            this._txtCruiseFuelConsumption.BackColor = System.Drawing.Color.White;
            this._txtCruiseFuelConsumption.HasError = false;
            this._txtCruiseFuelConsumption.IsHtmlVisible = true;
            this._txtCruiseFuelConsumption.Location = new System.Drawing.Point(144, 98);
            this._txtCruiseFuelConsumption.Name = "_txtCruiseFuelConsumption";
            this._txtCruiseFuelConsumption.Size = new System.Drawing.Size(89, 20);
            this._txtCruiseFuelConsumption.TabIndex = 13;
            this._txtCruiseFuelConsumption.Units = Garvelin.Components.Common.VolumeUnit.Litres;
            // 
            // _lblCruiseFuelConsumption
            // 
            this._lblCruiseFuelConsumption.BackColor = System.Drawing.Color.Transparent;
            this._lblCruiseFuelConsumption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblCruiseFuelConsumption.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblCruiseFuelConsumption.Location = new System.Drawing.Point(7, 98);
            this._lblCruiseFuelConsumption.Name = "_lblCruiseFuelConsumption";
            this._lblCruiseFuelConsumption.Size = new System.Drawing.Size(131, 18);
            this._lblCruiseFuelConsumption.TabIndex = 12;
            this._lblCruiseFuelConsumption.Text = "Cruise Fuel Consumption:";
            this._lblCruiseFuelConsumption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _lblFuelType
            // 
            this._lblFuelType.BackColor = System.Drawing.Color.Transparent;
            this._lblFuelType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblFuelType.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblFuelType.Location = new System.Drawing.Point(7, 19);
            this._lblFuelType.Name = "_lblFuelType";
            this._lblFuelType.Size = new System.Drawing.Size(131, 18);
            this._lblFuelType.TabIndex = 11;
            this._lblFuelType.Text = "Fuel Type:";
            this._lblFuelType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _cmbFuelType
            // 
            this._cmbFuelType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cmbFuelType.FormattingEnabled = true;
            this._cmbFuelType.Location = new System.Drawing.Point(144, 19);
            this._cmbFuelType.Name = "_cmbFuelType";
            this._cmbFuelType.Size = new System.Drawing.Size(89, 21);
            this._cmbFuelType.TabIndex = 10;
            // 
            // _txtMaximumFuel
            // 
            this._txtMaximumFuel.AllowedContent = Garvelin.Desktop.Controls.GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
            this._txtMaximumFuel.BackColor = System.Drawing.Color.White;
            this._txtMaximumFuel.HasError = false;
            this._txtMaximumFuel.IsHtmlVisible = true;
            this._txtMaximumFuel.Location = new System.Drawing.Point(144, 46);
            this._txtMaximumFuel.Name = "_txtMaximumFuel";
            this._txtMaximumFuel.Size = new System.Drawing.Size(89, 20);
            this._txtMaximumFuel.TabIndex = 9;
            this._txtMaximumFuel.Units = Garvelin.Components.Common.VolumeUnit.Litres;
            // 
            // _lblMaximumFuel
            // 
            this._lblMaximumFuel.BackColor = System.Drawing.Color.Transparent;
            this._lblMaximumFuel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblMaximumFuel.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblMaximumFuel.Location = new System.Drawing.Point(7, 46);
            this._lblMaximumFuel.Name = "_lblMaximumFuel";
            this._lblMaximumFuel.Size = new System.Drawing.Size(131, 18);
            this._lblMaximumFuel.TabIndex = 8;
            this._lblMaximumFuel.Text = "Max Fuel:";
            this._lblMaximumFuel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _weightAndBalanceGraph
            // 
            this._weightAndBalanceGraph.Dock = System.Windows.Forms.DockStyle.Right;
            this._weightAndBalanceGraph.GraphInfo = null;
            this._weightAndBalanceGraph.Location = new System.Drawing.Point(300, 5);
            this._weightAndBalanceGraph.Margin = new System.Windows.Forms.Padding(5);
            this._weightAndBalanceGraph.Name = "_weightAndBalanceGraph";
            this._weightAndBalanceGraph.Padding = new System.Windows.Forms.Padding(5);
            this._weightAndBalanceGraph.Size = new System.Drawing.Size(397, 378);
            this._weightAndBalanceGraph.TabIndex = 20;
            this._weightAndBalanceGraph.Text = "weightAndBalanceGraph1";
            // 
            // _saveButtonPanel
            // 
            this._saveButtonPanel.Controls.Add(this._btnMakeFavouriteAircraft);
            this._saveButtonPanel.Controls.Add(this._btnSave);
            this._saveButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._saveButtonPanel.Location = new System.Drawing.Point(0, 538);
            this._saveButtonPanel.Name = "_saveButtonPanel";
            this._saveButtonPanel.Size = new System.Drawing.Size(716, 29);
            this._saveButtonPanel.TabIndex = 22;
            // 
            // _btnMakeFavouriteAircraft
            // 
            this._btnMakeFavouriteAircraft.Location = new System.Drawing.Point(4, 3);
            this._btnMakeFavouriteAircraft.Name = "_btnMakeFavouriteAircraft";
            this._btnMakeFavouriteAircraft.Size = new System.Drawing.Size(102, 23);
            this._btnMakeFavouriteAircraft.TabIndex = 19;
            this._btnMakeFavouriteAircraft.Text = "Make Favourite";
            this._btnMakeFavouriteAircraft.UseVisualStyleBackColor = true;
            this._btnMakeFavouriteAircraft.Click += new System.EventHandler(this._btnMakeFavouriteAircraft_Click);
            // 
            // AircraftEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tabControl);
            this.Controls.Add(this._saveButtonPanel);
            this.Name = "AircraftEditorControl";
            this.Size = new System.Drawing.Size(716, 567);
            this._pictureGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._aircraftImagePictureBox)).EndInit();
            this._imageButton.ResumeLayout(false);
            this._tabControl.ResumeLayout(false);
            this._aircraftInfoTabPage.ResumeLayout(false);
            this._aircraftInfoTabPage.PerformLayout();
            this._speedsGroupBox.ResumeLayout(false);
            this._speedsGroupBox.PerformLayout();
            this._weightAndBalanceTabPage.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._weightBalanceLeverArmsDataGridView)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this._weightsTopPanel.ResumeLayout(false);
            this._weightsGroupBox.ResumeLayout(false);
            this._fuelGroupBox.ResumeLayout(false);
            this._fuelGroupBox.PerformLayout();
            this._saveButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private Garvelin.Desktop.Controls.GarvelinTextBox _txtRegistration;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblRegistration;
        private Garvelin.Desktop.Controls.GarvelinTextBox _txtManufacturer;
        private Garvelin.Desktop.Controls.GarvelinTextBox _txtModel;
        private Garvelin.Desktop.Controls.GarvelinTextBox _txtYear;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblManufacture;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblModel;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblYear;
        private System.Windows.Forms.PictureBox _aircraftImagePictureBox;
        private System.Windows.Forms.GroupBox _pictureGroupBox;
        private System.Windows.Forms.Panel _imageButton;
        private System.Windows.Forms.Button _btnBrowseForAircraftImage;
        private System.Windows.Forms.Button _btnSave;
        private Garvelin.Desktop.Controls.GarvelinDataGridView _weightBalanceLeverArmsDataGridView;
        private System.Windows.Forms.TabControl _tabControl;
        private System.Windows.Forms.TabPage _aircraftInfoTabPage;
        private System.Windows.Forms.TabPage _weightAndBalanceTabPage;
        private System.Windows.Forms.Panel _saveButtonPanel;
        private System.Windows.Forms.Panel _weightsTopPanel;
        private WeightAndBalanceGraph _weightAndBalanceGraph;
        private WeightEntryControl _txtEmptyWeight;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblEmptyWeight;
        private WeightEntryControl _txtMaxTakeoffWeight;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblMaxTakeoffWeight;
        private System.Windows.Forms.Label _lblCentreOfGravityMin;
        private DistanceEntryControl _txtCentreOfGravityMin;
        private System.Windows.Forms.Label _lblCentreOfGravityMax;
        private DistanceEntryControl _txtCentreOfGravityMax;
        private System.Windows.Forms.Label _lblMaxWeightAtLowestCentreOfGravity;
        private WeightEntryControl _txtMaxWeightAtLowestCentreOfGravity;
        private System.Windows.Forms.Label _lblLowestCentreOfGravityAtMaxWeight;
        private DistanceEntryControl _txtLowestCentreOfGravityAtMaxWeight;
        private DistanceEntryControl _txtEmptyCofG;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblEmptyCofG;
        private System.Windows.Forms.GroupBox _speedsGroupBox;
        private Garvelin.Desktop.Controls.GarvelinTextBox _txtSpeedNeverExceed;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblSpeedNeverExceed;
        private Garvelin.Desktop.Controls.GarvelinTextBox _txtCruiseSpeed;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblCruiseSpeed;
        private Garvelin.Desktop.Controls.GarvelinTextBox _txtBestClimbSpeed;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblBestClimbSpeed;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblSpeedUnits;
        private System.Windows.Forms.ComboBox _cmbSpeedUnits;
        private PRITEDEX.Freedom.Desktop.UI.SpeedEntryControl _txtRateOfClimb;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblRateOfClimb;
        private System.Windows.Forms.GroupBox _fuelGroupBox;
        private PRITEDEX.Freedom.Desktop.UI.VolumeEntryControl _txtClimbFuelConsumption;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblClimbFuelConsumption;
        private PRITEDEX.Freedom.Desktop.UI.VolumeEntryControl _txtCruiseFuelConsumption;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblCruiseFuelConsumption;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblFuelType;
        private System.Windows.Forms.ComboBox _cmbFuelType;
        private PRITEDEX.Freedom.Desktop.UI.VolumeEntryControl _txtMaximumFuel;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblMaximumFuel;
        private System.Windows.Forms.GroupBox _weightsGroupBox;
        private DistanceEntryControl _txtFuelArm;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblFuelArm;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton _btnAddWeightBalanceLeverArm;
        private System.Windows.Forms.ToolStripButton _btnDeleteWeightBalanceLeverArm;
        private System.Windows.Forms.Button _btnMakeFavouriteAircraft;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblRateOfClimbUnit;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblMaxFuelUnits;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblClimbFuelConsumptionUnits;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblCruiseFuelConsumptionUnits;
    }
}
