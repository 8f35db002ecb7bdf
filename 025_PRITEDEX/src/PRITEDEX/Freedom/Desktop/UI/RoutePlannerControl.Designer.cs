using System;
using System.Drawing;
using System.Windows.Forms;
using Garvelin.Components.Common;
using Garvelin.Desktop.Controls;

namespace PRITEDEX.Freedom.Desktop.UI
{
	partial class RoutePlannerControl
	{
		private System.ComponentModel.IContainer components;
		private FlowLayoutPanel _legsFlowLayoutPanel;
		private DropShadowContentPanel _mainPanel;
		private GarvelinPanel _legsTitlesPanel;
		private GarvelinPanel _legsPanel;
		private GradientPanel _totalsPanel;
		private GarvelinPanel _contentPanel;
		private GarvelinPanel _airfieldInfoPanel;
		private FlowLayoutPanel _airfieldInfoFlowLayoutPanel;
		private GarvelinPanel _airfieldInfoTitlePanel;
		private GarvelinTextBox _txtTitle;
		private SplitContainer _airfieldInfoAndRouteLegsSplitContainer;
		private GarvelinLabel _lblFrom;
		private GarvelinLabel _lblSafeAltitude;
		private GarvelinLabel _lblPlanAlt;
		private GarvelinLabel _lblTrueTrack;
		private GarvelinLabel _lblWindVelocity;
		private GarvelinLabel _lblMagneticVariation;
		private GarvelinLabel _lblMagneticHeading;
		private GarvelinLabel _lblDrift;
		private GarvelinLabel _lblTimeMins;
		private GarvelinLabel _lblDistanceNauticalMiles;
		private GarvelinLabel _lblGroundSpeed;
		private GarvelinLabel _lblFisFrequency;
		private GarvelinLabel _lblFisName;
		private GarvelinLabel _lblATA;
		private GarvelinLabel _lblEta;
		private GarvelinLabel _lblSquawkCode;
		private GarvelinLabel _lblFrequency2;
		private SpeedEntryControl _txtAverageGroundSpeed;
		private GarvelinLabel _lblTo;
		private GarvelinLabel _lblTotalTimeHours;
		private DistanceEntryControl _txtTotalDistance;
		private GarvelinLabel _lblAtisInformationLetter;
		private GarvelinLabel _lblAirfieldIcaoCode;
		private GarvelinLabel _lblAtisDewPoint;
		private GarvelinLabel _lblAtisTemperature;
		private GarvelinLabel _lblAtisCloudBase;
		private GarvelinLabel _lblAtisVisiblity;
		private GarvelinLabel _lblAtisWindVelocity;
		private GarvelinLabel _lblActiveRunway;
		private GarvelinLabel _lblGroundFrequency;
		private GarvelinLabel _lblTowerFrequency;
		private GarvelinLabel _lblApproachFrequency;
		private GarvelinLabel _lblAtisFrequency;
		private GarvelinLabel _lblQfe;
		private GarvelinLabel _lblQnh;
		private GradientPanel _globalLegOptionsPanel;
		private GarvelinLabel _lblGlobalMagneticVariation;
		private GarvelinLabel _lblAirspeed;
		private BearingEntryControl _txtGlobalMagneticVariation;
		private SpeedEntryControl _txtAirspeed;
		private GradientPanel _titlePanel;
		private GarvelinPanel _borderPanel;
		private Button _btnChooseApproachPlates;
		private AircraftSelectionComboBox _cmbAircraftSelection;
		private Panel _fuelPlanPanel;
		private GarvelinLabel _lblRouteFuelBurn;
		private GarvelinLabel _lblTotalFuelBurn;
		private GarvelinLabel _lblReserveFuel;
		private GarvelinLabel _lblTaxiFuel;
		private VolumeEntryControl _txtTotalFuelBurn;
		private VolumeEntryControl _txtReserveFuel;
		private VolumeEntryControl _txtTaxiFuel;
		private VolumeEntryControl _txtRouteFuelBurn;

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			_mainPanel = new DropShadowContentPanel();
			_borderPanel = new GarvelinPanel();
			_contentPanel = new GarvelinPanel();
			_airfieldInfoAndRouteLegsSplitContainer = new SplitContainer();
			_airfieldInfoPanel = new GarvelinPanel();
			_airfieldInfoFlowLayoutPanel = new FlowLayoutPanel();
			_airfieldInfoTitlePanel = new GarvelinPanel();
			_lblGroundFrequency = new GarvelinLabel();
			_lblTowerFrequency = new GarvelinLabel();
			_lblApproachFrequency = new GarvelinLabel();
			_lblAtisFrequency = new GarvelinLabel();
			_lblQfe = new GarvelinLabel();
			_lblQnh = new GarvelinLabel();
			_lblAtisDewPoint = new GarvelinLabel();
			_lblAtisTemperature = new GarvelinLabel();
			_lblAtisCloudBase = new GarvelinLabel();
			_lblAtisVisiblity = new GarvelinLabel();
			_lblAtisWindVelocity = new GarvelinLabel();
			_lblActiveRunway = new GarvelinLabel();
			_lblAtisInformationLetter = new GarvelinLabel();
			_lblAirfieldIcaoCode = new GarvelinLabel();
			_titlePanel = new GradientPanel();
			_cmbAircraftSelection = new AircraftSelectionComboBox();
			_btnChooseApproachPlates = new Button();
			_txtTitle = new GarvelinTextBox();
			_legsPanel = new GarvelinPanel();
			_legsFlowLayoutPanel = new FlowLayoutPanel();
			_totalsPanel = new GradientPanel();
			_lblTotalTimeHours = new GarvelinLabel();
			_txtTotalDistance = new DistanceEntryControl();
			_txtAverageGroundSpeed = new SpeedEntryControl();
			_legsTitlesPanel = new GarvelinPanel();
			_lblTo = new GarvelinLabel();
			_lblSquawkCode = new GarvelinLabel();
			_lblFrequency2 = new GarvelinLabel();
			_lblFisFrequency = new GarvelinLabel();
			_lblFisName = new GarvelinLabel();
			_lblATA = new GarvelinLabel();
			_lblEta = new GarvelinLabel();
			_lblTimeMins = new GarvelinLabel();
			_lblDistanceNauticalMiles = new GarvelinLabel();
			_lblGroundSpeed = new GarvelinLabel();
			_lblMagneticHeading = new GarvelinLabel();
			_lblDrift = new GarvelinLabel();
			_lblMagneticVariation = new GarvelinLabel();
			_lblWindVelocity = new GarvelinLabel();
			_lblPlanAlt = new GarvelinLabel();
			_lblSafeAltitude = new GarvelinLabel();
			_lblTrueTrack = new GarvelinLabel();
			_lblFrom = new GarvelinLabel();
			_globalLegOptionsPanel = new GradientPanel();
			_lblGlobalMagneticVariation = new GarvelinLabel();
			_lblAirspeed = new GarvelinLabel();
			_txtGlobalMagneticVariation = new BearingEntryControl();
			_txtAirspeed = new SpeedEntryControl();
			_fuelPlanPanel = new Panel();
			_txtTotalFuelBurn = new VolumeEntryControl();
			_txtReserveFuel = new VolumeEntryControl();
			_txtTaxiFuel = new VolumeEntryControl();
			_txtRouteFuelBurn = new VolumeEntryControl();
			_lblTotalFuelBurn = new GarvelinLabel();
			_lblReserveFuel = new GarvelinLabel();
			_lblTaxiFuel = new GarvelinLabel();
			_lblRouteFuelBurn = new GarvelinLabel();
			_mainPanel.SuspendLayout();
			_borderPanel.SuspendLayout();
			_contentPanel.SuspendLayout();
			_airfieldInfoAndRouteLegsSplitContainer.Panel1.SuspendLayout();
			_airfieldInfoAndRouteLegsSplitContainer.Panel2.SuspendLayout();
			_airfieldInfoAndRouteLegsSplitContainer.SuspendLayout();
			_airfieldInfoPanel.SuspendLayout();
			_airfieldInfoTitlePanel.SuspendLayout();
			_titlePanel.SuspendLayout();
			_legsPanel.SuspendLayout();
			_legsFlowLayoutPanel.SuspendLayout();
			_totalsPanel.SuspendLayout();
			_legsTitlesPanel.SuspendLayout();
			_globalLegOptionsPanel.SuspendLayout();
			_fuelPlanPanel.SuspendLayout();
			SuspendLayout();
			// 
			// _mainPanel
			// 
			_mainPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			_mainPanel.Controls.Add(_borderPanel);
			_mainPanel.DropShadowContent = null;
			_mainPanel.HtmlHeight = null;
			_mainPanel.HtmlWidth = null;
			_mainPanel.Location = new Point(10, 10);
			_mainPanel.Name = "_mainPanel";
			_mainPanel.ShadowOffSet = 12;
			_mainPanel.Size = new Size(872, 810);
			_mainPanel.TabIndex = 1;
			// 
			// _borderPanel
			// 
			_borderPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			_borderPanel.BorderStyle = BorderStyle.FixedSingle;
			_borderPanel.Controls.Add(_contentPanel);
			_borderPanel.HtmlHeight = null;
			_borderPanel.HtmlWidth = null;
			_borderPanel.Location = new Point(2, 2);
			_borderPanel.Name = "_borderPanel";
			_borderPanel.Padding = new Padding(4);
			_borderPanel.Size = new Size(858, 796);
			_borderPanel.TabIndex = 7;
			// 
			// _contentPanel
			// 
			_contentPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
			_contentPanel.Controls.Add(_airfieldInfoAndRouteLegsSplitContainer);
			_contentPanel.Controls.Add(_fuelPlanPanel);
			_contentPanel.HtmlHeight = null;
			_contentPanel.HtmlWidth = null;
			_contentPanel.Location = new Point(0, 0);
			_contentPanel.Name = "_contentPanel";
			_contentPanel.Size = new Size(856, 794);
			_contentPanel.TabIndex = 4;
			// 
			// _airfieldInfoAndRouteLegsSplitContainer
			// 
			_airfieldInfoAndRouteLegsSplitContainer.Dock = DockStyle.Fill;
			_airfieldInfoAndRouteLegsSplitContainer.FixedPanel = FixedPanel.Panel1;
			_airfieldInfoAndRouteLegsSplitContainer.Location = new Point(0, 0);
			_airfieldInfoAndRouteLegsSplitContainer.Name = "_airfieldInfoAndRouteLegsSplitContainer";
			_airfieldInfoAndRouteLegsSplitContainer.Orientation = Orientation.Horizontal;
			_airfieldInfoAndRouteLegsSplitContainer.Panel1.Controls.Add(_airfieldInfoPanel);
			_airfieldInfoAndRouteLegsSplitContainer.Panel2.Controls.Add(_legsPanel);
			_airfieldInfoAndRouteLegsSplitContainer.Size = new Size(856, 764);
			_airfieldInfoAndRouteLegsSplitContainer.SplitterDistance = 220;
			_airfieldInfoAndRouteLegsSplitContainer.TabIndex = 7;
			// 
			// _airfieldInfoPanel
			// 
			_airfieldInfoPanel.BorderStyle = BorderStyle.FixedSingle;
			_airfieldInfoPanel.Controls.Add(_airfieldInfoFlowLayoutPanel);
			_airfieldInfoPanel.Controls.Add(_airfieldInfoTitlePanel);
			_airfieldInfoPanel.Controls.Add(_titlePanel);
			_airfieldInfoPanel.Dock = DockStyle.Fill;
			_airfieldInfoPanel.HtmlHeight = null;
			_airfieldInfoPanel.HtmlWidth = null;
			_airfieldInfoPanel.Location = new Point(0, 0);
			_airfieldInfoPanel.Name = "_airfieldInfoPanel";
			_airfieldInfoPanel.Size = new Size(856, 220);
			_airfieldInfoPanel.TabIndex = 5;
			// 
			// _airfieldInfoFlowLayoutPanel
			// 
			_airfieldInfoFlowLayoutPanel.AutoScroll = true;
			_airfieldInfoFlowLayoutPanel.BackColor = Color.White;
			_airfieldInfoFlowLayoutPanel.Dock = DockStyle.Fill;
			_airfieldInfoFlowLayoutPanel.FlowDirection = FlowDirection.TopDown;
			_airfieldInfoFlowLayoutPanel.Location = new Point(0, 72);
			_airfieldInfoFlowLayoutPanel.Margin = new Padding(0);
			_airfieldInfoFlowLayoutPanel.Name = "_airfieldInfoFlowLayoutPanel";
			_airfieldInfoFlowLayoutPanel.Size = new Size(854, 146);
			_airfieldInfoFlowLayoutPanel.TabIndex = 4;
			_airfieldInfoFlowLayoutPanel.WrapContents = false;
			// 
			// _airfieldInfoTitlePanel
			// 
			_airfieldInfoTitlePanel.BorderStyle = BorderStyle.FixedSingle;
			_airfieldInfoTitlePanel.Controls.Add(_lblGroundFrequency);
			_airfieldInfoTitlePanel.Controls.Add(_lblTowerFrequency);
			_airfieldInfoTitlePanel.Controls.Add(_lblApproachFrequency);
			_airfieldInfoTitlePanel.Controls.Add(_lblAtisFrequency);
			_airfieldInfoTitlePanel.Controls.Add(_lblQfe);
			_airfieldInfoTitlePanel.Controls.Add(_lblQnh);
			_airfieldInfoTitlePanel.Controls.Add(_lblAtisDewPoint);
			_airfieldInfoTitlePanel.Controls.Add(_lblAtisTemperature);
			_airfieldInfoTitlePanel.Controls.Add(_lblAtisCloudBase);
			_airfieldInfoTitlePanel.Controls.Add(_lblAtisVisiblity);
			_airfieldInfoTitlePanel.Controls.Add(_lblAtisWindVelocity);
			_airfieldInfoTitlePanel.Controls.Add(_lblActiveRunway);
			_airfieldInfoTitlePanel.Controls.Add(_lblAtisInformationLetter);
			_airfieldInfoTitlePanel.Controls.Add(_lblAirfieldIcaoCode);
			_airfieldInfoTitlePanel.Dock = DockStyle.Top;
			_airfieldInfoTitlePanel.HtmlHeight = null;
			_airfieldInfoTitlePanel.HtmlWidth = null;
			_airfieldInfoTitlePanel.Location = new Point(0, 45);
			_airfieldInfoTitlePanel.Name = "_airfieldInfoTitlePanel";
			_airfieldInfoTitlePanel.Size = new Size(854, 27);
			_airfieldInfoTitlePanel.TabIndex = 5;
			// 
			// _lblGroundFrequency
			// 
			_lblGroundFrequency.BackColor = Color.FromArgb(234, 234, 239);
			_lblGroundFrequency.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblGroundFrequency.ForeColor = SystemColors.WindowText;
			_lblGroundFrequency.Location = new Point(701, 1);
			_lblGroundFrequency.Margin = new Padding(0);
			_lblGroundFrequency.Name = "_lblGroundFrequency";
			_lblGroundFrequency.Size = new Size(64, 23);
			_lblGroundFrequency.TabIndex = 89;
			_lblGroundFrequency.Text = "Ground";
			_lblGroundFrequency.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblTowerFrequency
			// 
			_lblTowerFrequency.BackColor = Color.FromArgb(234, 234, 239);
			_lblTowerFrequency.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblTowerFrequency.ForeColor = SystemColors.WindowText;
			_lblTowerFrequency.Location = new Point(634, 1);
			_lblTowerFrequency.Margin = new Padding(0);
			_lblTowerFrequency.Name = "_lblTowerFrequency";
			_lblTowerFrequency.Size = new Size(64, 23);
			_lblTowerFrequency.TabIndex = 88;
			_lblTowerFrequency.Text = "Tower";
			_lblTowerFrequency.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblApproachFrequency
			// 
			_lblApproachFrequency.BackColor = Color.FromArgb(234, 234, 239);
			_lblApproachFrequency.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblApproachFrequency.ForeColor = SystemColors.WindowText;
			_lblApproachFrequency.Location = new Point(567, 1);
			_lblApproachFrequency.Margin = new Padding(0);
			_lblApproachFrequency.Name = "_lblApproachFrequency";
			_lblApproachFrequency.Size = new Size(64, 23);
			_lblApproachFrequency.TabIndex = 87;
			_lblApproachFrequency.Text = "Appr";
			_lblApproachFrequency.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblAtisFrequency
			// 
			_lblAtisFrequency.BackColor = Color.FromArgb(234, 234, 239);
			_lblAtisFrequency.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblAtisFrequency.ForeColor = SystemColors.WindowText;
			_lblAtisFrequency.Location = new Point(500, 1);
			_lblAtisFrequency.Margin = new Padding(0);
			_lblAtisFrequency.Name = "_lblAtisFrequency";
			_lblAtisFrequency.Size = new Size(64, 23);
			_lblAtisFrequency.TabIndex = 86;
			_lblAtisFrequency.Text = "ATIS";
			_lblAtisFrequency.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblQfe
			// 
			_lblQfe.BackColor = Color.FromArgb(234, 234, 239);
			_lblQfe.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblQfe.ForeColor = SystemColors.WindowText;
			_lblQfe.Location = new Point(447, 1);
			_lblQfe.Margin = new Padding(0);
			_lblQfe.Name = "_lblQfe";
			_lblQfe.Size = new Size(50, 23);
			_lblQfe.TabIndex = 85;
			_lblQfe.Text = "QFE";
			_lblQfe.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblQnh
			// 
			_lblQnh.BackColor = Color.FromArgb(234, 234, 239);
			_lblQnh.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblQnh.ForeColor = SystemColors.WindowText;
			_lblQnh.Location = new Point(394, 1);
			_lblQnh.Margin = new Padding(0);
			_lblQnh.Name = "_lblQnh";
			_lblQnh.Size = new Size(50, 23);
			_lblQnh.TabIndex = 84;
			_lblQnh.Text = "QNH";
			_lblQnh.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblAtisDewPoint
			// 
			_lblAtisDewPoint.BackColor = Color.FromArgb(234, 234, 239);
			_lblAtisDewPoint.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblAtisDewPoint.ForeColor = SystemColors.WindowText;
			_lblAtisDewPoint.Location = new Point(360, 1);
			_lblAtisDewPoint.Margin = new Padding(0);
			_lblAtisDewPoint.Name = "_lblAtisDewPoint";
			_lblAtisDewPoint.Size = new Size(31, 23);
			_lblAtisDewPoint.TabIndex = 83;
			_lblAtisDewPoint.Text = "Dew";
			_lblAtisDewPoint.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblAtisTemperature
			// 
			_lblAtisTemperature.BackColor = Color.FromArgb(234, 234, 239);
			_lblAtisTemperature.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblAtisTemperature.ForeColor = SystemColors.WindowText;
			_lblAtisTemperature.Location = new Point(326, 1);
			_lblAtisTemperature.Margin = new Padding(0);
			_lblAtisTemperature.Name = "_lblAtisTemperature";
			_lblAtisTemperature.Size = new Size(31, 23);
			_lblAtisTemperature.TabIndex = 82;
			_lblAtisTemperature.Text = "Tmp";
			_lblAtisTemperature.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblAtisCloudBase
			// 
			_lblAtisCloudBase.BackColor = Color.FromArgb(234, 234, 239);
			_lblAtisCloudBase.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblAtisCloudBase.ForeColor = SystemColors.WindowText;
			_lblAtisCloudBase.Location = new Point(271, 1);
			_lblAtisCloudBase.Name = "_lblAtisCloudBase";
			_lblAtisCloudBase.Size = new Size(52, 23);
			_lblAtisCloudBase.TabIndex = 81;
			_lblAtisCloudBase.Text = "Cloud";
			_lblAtisCloudBase.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblAtisVisiblity
			// 
			_lblAtisVisiblity.BackColor = Color.FromArgb(234, 234, 239);
			_lblAtisVisiblity.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblAtisVisiblity.ForeColor = SystemColors.WindowText;
			_lblAtisVisiblity.Location = new Point(216, 1);
			_lblAtisVisiblity.Name = "_lblAtisVisiblity";
			_lblAtisVisiblity.Size = new Size(52, 23);
			_lblAtisVisiblity.TabIndex = 80;
			_lblAtisVisiblity.Text = "Vis";
			_lblAtisVisiblity.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblAtisWindVelocity
			// 
			_lblAtisWindVelocity.BackColor = Color.FromArgb(234, 234, 239);
			_lblAtisWindVelocity.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblAtisWindVelocity.ForeColor = SystemColors.WindowText;
			_lblAtisWindVelocity.Location = new Point(153, 1);
			_lblAtisWindVelocity.Name = "_lblAtisWindVelocity";
			_lblAtisWindVelocity.Size = new Size(60, 23);
			_lblAtisWindVelocity.TabIndex = 79;
			_lblAtisWindVelocity.Text = "Wind";
			_lblAtisWindVelocity.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblActiveRunway
			// 
			_lblActiveRunway.BackColor = Color.FromArgb(234, 234, 239);
			_lblActiveRunway.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblActiveRunway.ForeColor = SystemColors.WindowText;
			_lblActiveRunway.Location = new Point(116, 1);
			_lblActiveRunway.Name = "_lblActiveRunway";
			_lblActiveRunway.Size = new Size(34, 23);
			_lblActiveRunway.TabIndex = 78;
			_lblActiveRunway.Text = "R/W";
			_lblActiveRunway.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblAtisInformationLetter
			// 
			_lblAtisInformationLetter.BackColor = Color.FromArgb(234, 234, 239);
			_lblAtisInformationLetter.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblAtisInformationLetter.ForeColor = SystemColors.WindowText;
			_lblAtisInformationLetter.Location = new Point(75, 1);
			_lblAtisInformationLetter.Name = "_lblAtisInformationLetter";
			_lblAtisInformationLetter.Size = new Size(38, 23);
			_lblAtisInformationLetter.TabIndex = 63;
			_lblAtisInformationLetter.Text = "ATIS";
			_lblAtisInformationLetter.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblAirfieldIcaoCode
			// 
			_lblAirfieldIcaoCode.BackColor = Color.FromArgb(234, 234, 239);
			_lblAirfieldIcaoCode.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblAirfieldIcaoCode.ForeColor = SystemColors.WindowText;
			_lblAirfieldIcaoCode.Location = new Point(8, 1);
			_lblAirfieldIcaoCode.Name = "_lblAirfieldIcaoCode";
			_lblAirfieldIcaoCode.Size = new Size(64, 23);
			_lblAirfieldIcaoCode.TabIndex = 62;
			_lblAirfieldIcaoCode.Text = "Airfield";
			_lblAirfieldIcaoCode.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _titlePanel
			// 
			_titlePanel.BorderColor = Color.Black;
			_titlePanel.Controls.Add(_cmbAircraftSelection);
			_titlePanel.Controls.Add(_btnChooseApproachPlates);
			_titlePanel.Controls.Add(_txtTitle);
			_titlePanel.Dock = DockStyle.Top;
			_titlePanel.GradientEndColor = Color.FromArgb(224, 224, 224);
			_titlePanel.GradientStartColor = Color.Gray;
			_titlePanel.HtmlHeight = null;
			_titlePanel.HtmlWidth = null;
			_titlePanel.Image = null;
			_titlePanel.ImageLocation = new Point(4, 4);
			_titlePanel.Location = new Point(0, 0);
			_titlePanel.Name = "_titlePanel";
			_titlePanel.Size = new Size(854, 45);
			_titlePanel.TabIndex = 8;
			// 
			// _cmbAircraftSelection
			// 
			_cmbAircraftSelection.BackColor = Color.FromArgb(209, 225, 242);
			_cmbAircraftSelection.DrawMode = DrawMode.OwnerDrawVariable;
			_cmbAircraftSelection.DropDownHeight = 212;
			_cmbAircraftSelection.DropDownStyle = ComboBoxStyle.DropDownList;
			_cmbAircraftSelection.FormattingEnabled = true;
			_cmbAircraftSelection.IntegralHeight = false;
			_cmbAircraftSelection.ItemHeight = 32;
			_cmbAircraftSelection.Location = new Point(3, 3);
			_cmbAircraftSelection.Name = "_cmbAircraftSelection";
			_cmbAircraftSelection.SelectedAircraft = null;
			_cmbAircraftSelection.Size = new Size(121, 38);
			_cmbAircraftSelection.TabIndex = 3;
			// 
			// _btnChooseApproachPlates
			// 
			_btnChooseApproachPlates.Location = new Point(732, 8);
			_btnChooseApproachPlates.Name = "_btnChooseApproachPlates";
			_btnChooseApproachPlates.Size = new Size(110, 27);
			_btnChooseApproachPlates.TabIndex = 2;
			_btnChooseApproachPlates.Text = "Approach Plates";
			_btnChooseApproachPlates.UseVisualStyleBackColor = true;
			_btnChooseApproachPlates.Click += new EventHandler(_btnChooseApproachPlates_Click);
			// 
			// _txtTitle
			// 
			_txtTitle.AllowedCharactersRegex = null;
			_txtTitle.BackColor = Color.White;
			_txtTitle.FontOverride = false;
			_txtTitle.HasError = false;
			_txtTitle.IsHtmlVisible = true;
			_txtTitle.Location = new Point(324, 12);
			_txtTitle.Name = "_txtTitle";
			_txtTitle.Size = new Size(232, 20);
			_txtTitle.TabIndex = 0;
			_txtTitle.TextAlign = HorizontalAlignment.Center;
			_txtTitle.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			_txtTitle.TextChanged += new EventHandler(_txtTitle_TextChanged);
			// 
			// _legsPanel
			// 
			_legsPanel.BorderStyle = BorderStyle.FixedSingle;
			_legsPanel.Controls.Add(_legsFlowLayoutPanel);
			_legsPanel.Controls.Add(_legsTitlesPanel);
			_legsPanel.Controls.Add(_globalLegOptionsPanel);
			_legsPanel.Dock = DockStyle.Fill;
			_legsPanel.HtmlHeight = null;
			_legsPanel.HtmlWidth = null;
			_legsPanel.Location = new Point(0, 0);
			_legsPanel.Name = "_legsPanel";
			_legsPanel.Size = new Size(856, 540);
			_legsPanel.TabIndex = 3;
			// 
			// _legsFlowLayoutPanel
			// 
			_legsFlowLayoutPanel.AutoScroll = true;
			_legsFlowLayoutPanel.BackColor = Color.White;
			_legsFlowLayoutPanel.Controls.Add(_totalsPanel);
			_legsFlowLayoutPanel.Dock = DockStyle.Fill;
			_legsFlowLayoutPanel.FlowDirection = FlowDirection.TopDown;
			_legsFlowLayoutPanel.Location = new Point(0, 97);
			_legsFlowLayoutPanel.Margin = new Padding(0);
			_legsFlowLayoutPanel.Name = "_legsFlowLayoutPanel";
			_legsFlowLayoutPanel.Size = new Size(854, 441);
			_legsFlowLayoutPanel.TabIndex = 0;
			_legsFlowLayoutPanel.WrapContents = false;
			// 
			// _totalsPanel
			// 
			_totalsPanel.BorderColor = Color.Gray;
			_totalsPanel.Controls.Add(_lblTotalTimeHours);
			_totalsPanel.Controls.Add(_txtTotalDistance);
			_totalsPanel.Controls.Add(_txtAverageGroundSpeed);
			_totalsPanel.GradientEndColor = Color.FromArgb(200, 200, 235);
			_totalsPanel.GradientStartColor = Color.FromArgb(160, 160, 205);
			_totalsPanel.HtmlHeight = null;
			_totalsPanel.HtmlWidth = null;
			_totalsPanel.Image = null;
			_totalsPanel.ImageLocation = new Point(4, 4);
			_totalsPanel.Location = new Point(3, 1);
			_totalsPanel.Margin = new Padding(3, 1, 3, 1);
			_totalsPanel.Name = "_totalsPanel";
			_totalsPanel.Size = new Size(826, 29);
			_totalsPanel.TabIndex = 3;
			// 
			// _lblTotalTimeHours
			// 
			_lblTotalTimeHours.BackColor = Color.FromArgb(234, 234, 239);
			_lblTotalTimeHours.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblTotalTimeHours.ForeColor = SystemColors.WindowText;
			_lblTotalTimeHours.Location = new Point(525, 4);
			_lblTotalTimeHours.Name = "_lblTotalTimeHours";
			_lblTotalTimeHours.Size = new Size(44, 19);
			_lblTotalTimeHours.TabIndex = 47;
			_lblTotalTimeHours.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _txtTotalDistance
			// 
			_txtTotalDistance.AllowedContent = GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
			_txtTotalDistance.BackColor = Color.FromArgb(234, 234, 239);
			_txtTotalDistance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_txtTotalDistance.ForeColor = SystemColors.WindowText;
			_txtTotalDistance.FormatString = "0.#";
			_txtTotalDistance.HasError = false;
			_txtTotalDistance.IsHtmlVisible = true;
			_txtTotalDistance.Location = new Point(478, 3);
			_txtTotalDistance.Margin = new Padding(0);
			_txtTotalDistance.MaximumSize = new Size(1024, 20);
			_txtTotalDistance.MinimumSize = new Size(34, 20);
			_txtTotalDistance.Name = "_txtTotalDistance";
			_txtTotalDistance.ReadOnly = true;
			_txtTotalDistance.Size = new Size(44, 20);
			_txtTotalDistance.TabIndex = 46;
			_txtTotalDistance.Units = DistanceUnit.NauticalMiles;
			// 
			// _txtAverageGroundSpeed
			// 
			_txtAverageGroundSpeed.AllowedContent = GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
			_txtAverageGroundSpeed.BackColor = Color.FromArgb(234, 234, 239);
			_txtAverageGroundSpeed.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_txtAverageGroundSpeed.ForeColor = SystemColors.WindowText;
			_txtAverageGroundSpeed.FormatString = "0.#";
			_txtAverageGroundSpeed.HasError = false;
			_txtAverageGroundSpeed.IsHtmlVisible = true;
			_txtAverageGroundSpeed.Location = new Point(431, 3);
			_txtAverageGroundSpeed.Margin = new Padding(0);
			_txtAverageGroundSpeed.MaximumSize = new Size(1024, 20);
			_txtAverageGroundSpeed.MinimumSize = new Size(34, 20);
			_txtAverageGroundSpeed.Name = "_txtAverageGroundSpeed";
			_txtAverageGroundSpeed.ReadOnly = true;
			_txtAverageGroundSpeed.Size = new Size(44, 20);
			_txtAverageGroundSpeed.TabIndex = 45;
			_txtAverageGroundSpeed.Units = SpeedUnit.Knots;
			// 
			// _legsTitlesPanel
			// 
			_legsTitlesPanel.BorderStyle = BorderStyle.FixedSingle;
			_legsTitlesPanel.Controls.Add(_lblTo);
			_legsTitlesPanel.Controls.Add(_lblSquawkCode);
			_legsTitlesPanel.Controls.Add(_lblFrequency2);
			_legsTitlesPanel.Controls.Add(_lblFisFrequency);
			_legsTitlesPanel.Controls.Add(_lblFisName);
			_legsTitlesPanel.Controls.Add(_lblATA);
			_legsTitlesPanel.Controls.Add(_lblEta);
			_legsTitlesPanel.Controls.Add(_lblTimeMins);
			_legsTitlesPanel.Controls.Add(_lblDistanceNauticalMiles);
			_legsTitlesPanel.Controls.Add(_lblGroundSpeed);
			_legsTitlesPanel.Controls.Add(_lblMagneticHeading);
			_legsTitlesPanel.Controls.Add(_lblDrift);
			_legsTitlesPanel.Controls.Add(_lblMagneticVariation);
			_legsTitlesPanel.Controls.Add(_lblWindVelocity);
			_legsTitlesPanel.Controls.Add(_lblPlanAlt);
			_legsTitlesPanel.Controls.Add(_lblSafeAltitude);
			_legsTitlesPanel.Controls.Add(_lblTrueTrack);
			_legsTitlesPanel.Controls.Add(_lblFrom);
			_legsTitlesPanel.Dock = DockStyle.Top;
			_legsTitlesPanel.HtmlHeight = null;
			_legsTitlesPanel.HtmlWidth = null;
			_legsTitlesPanel.Location = new Point(0, 45);
			_legsTitlesPanel.Name = "_legsTitlesPanel";
			_legsTitlesPanel.Size = new Size(854, 52);
			_legsTitlesPanel.TabIndex = 2;
			// 
			// _lblTo
			// 
			_lblTo.BackColor = Color.FromArgb(234, 234, 239);
			_lblTo.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblTo.ForeColor = SystemColors.WindowText;
			_lblTo.Location = new Point(29, 26);
			_lblTo.Name = "_lblTo";
			_lblTo.Size = new Size(114, 23);
			_lblTo.TabIndex = 59;
			_lblTo.Text = "To";
			_lblTo.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblSquawkCode
			// 
			_lblSquawkCode.BackColor = Color.FromArgb(234, 234, 239);
			_lblSquawkCode.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblSquawkCode.ForeColor = SystemColors.WindowText;
			_lblSquawkCode.Location = new Point(728, 26);
			_lblSquawkCode.Name = "_lblSquawkCode";
			_lblSquawkCode.Size = new Size(88, 23);
			_lblSquawkCode.TabIndex = 58;
			_lblSquawkCode.Text = "Squawk";
			_lblSquawkCode.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblFrequency2
			// 
			_lblFrequency2.BackColor = Color.FromArgb(234, 234, 239);
			_lblFrequency2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblFrequency2.ForeColor = SystemColors.WindowText;
			_lblFrequency2.Location = new Point(728, 1);
			_lblFrequency2.Name = "_lblFrequency2";
			_lblFrequency2.Size = new Size(88, 23);
			_lblFrequency2.TabIndex = 57;
			_lblFrequency2.Text = "VOR";
			_lblFrequency2.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblFisFrequency
			// 
			_lblFisFrequency.BackColor = Color.FromArgb(234, 234, 239);
			_lblFisFrequency.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblFisFrequency.ForeColor = SystemColors.WindowText;
			_lblFisFrequency.Location = new Point(637, 26);
			_lblFisFrequency.Name = "_lblFisFrequency";
			_lblFisFrequency.Size = new Size(88, 23);
			_lblFisFrequency.TabIndex = 56;
			_lblFisFrequency.Text = "Frequency";
			_lblFisFrequency.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblFisName
			// 
			_lblFisName.BackColor = Color.FromArgb(234, 234, 239);
			_lblFisName.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblFisName.ForeColor = SystemColors.WindowText;
			_lblFisName.Location = new Point(637, 1);
			_lblFisName.Name = "_lblFisName";
			_lblFisName.Size = new Size(88, 23);
			_lblFisName.TabIndex = 55;
			_lblFisName.Text = "FIS";
			_lblFisName.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblATA
			// 
			_lblATA.BackColor = Color.FromArgb(234, 234, 239);
			_lblATA.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblATA.ForeColor = SystemColors.WindowText;
			_lblATA.Location = new Point(574, 26);
			_lblATA.Name = "_lblATA";
			_lblATA.Size = new Size(60, 23);
			_lblATA.TabIndex = 54;
			_lblATA.Text = "ATA";
			_lblATA.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblEta
			// 
			_lblEta.BackColor = Color.FromArgb(234, 234, 239);
			_lblEta.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblEta.ForeColor = SystemColors.WindowText;
			_lblEta.Location = new Point(574, 1);
			_lblEta.Name = "_lblEta";
			_lblEta.Size = new Size(60, 23);
			_lblEta.TabIndex = 53;
			_lblEta.Text = "ETA";
			_lblEta.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblTimeMins
			// 
			_lblTimeMins.BackColor = Color.FromArgb(234, 234, 239);
			_lblTimeMins.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblTimeMins.ForeColor = SystemColors.WindowText;
			_lblTimeMins.Location = new Point(527, 1);
			_lblTimeMins.Margin = new Padding(0);
			_lblTimeMins.Name = "_lblTimeMins";
			_lblTimeMins.Size = new Size(44, 48);
			_lblTimeMins.TabIndex = 52;
			_lblTimeMins.Text = "Time mins";
			_lblTimeMins.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblDistanceNauticalMiles
			// 
			_lblDistanceNauticalMiles.BackColor = Color.FromArgb(234, 234, 239);
			_lblDistanceNauticalMiles.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblDistanceNauticalMiles.ForeColor = SystemColors.WindowText;
			_lblDistanceNauticalMiles.Location = new Point(480, 1);
			_lblDistanceNauticalMiles.Margin = new Padding(0);
			_lblDistanceNauticalMiles.Name = "_lblDistanceNauticalMiles";
			_lblDistanceNauticalMiles.Size = new Size(44, 48);
			_lblDistanceNauticalMiles.SuppressAutomaticVocab = true;
			_lblDistanceNauticalMiles.TabIndex = 51;
			_lblDistanceNauticalMiles.Text = "Dist nm";
			_lblDistanceNauticalMiles.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblGroundSpeed
			// 
			_lblGroundSpeed.BackColor = Color.FromArgb(234, 234, 239);
			_lblGroundSpeed.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblGroundSpeed.ForeColor = SystemColors.WindowText;
			_lblGroundSpeed.Location = new Point(433, 1);
			_lblGroundSpeed.Margin = new Padding(0);
			_lblGroundSpeed.Name = "_lblGroundSpeed";
			_lblGroundSpeed.Size = new Size(44, 48);
			_lblGroundSpeed.SuppressAutomaticVocab = true;
			_lblGroundSpeed.TabIndex = 50;
			_lblGroundSpeed.Text = "GS Knots";
			_lblGroundSpeed.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblMagneticHeading
			// 
			_lblMagneticHeading.BackColor = Color.FromArgb(234, 234, 239);
			_lblMagneticHeading.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblMagneticHeading.ForeColor = SystemColors.WindowText;
			_lblMagneticHeading.Location = new Point(370, 26);
			_lblMagneticHeading.Margin = new Padding(0);
			_lblMagneticHeading.Name = "_lblMagneticHeading";
			_lblMagneticHeading.Size = new Size(60, 23);
			_lblMagneticHeading.TabIndex = 49;
			_lblMagneticHeading.Text = "Mag Hdg";
			_lblMagneticHeading.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblDrift
			// 
			_lblDrift.BackColor = Color.FromArgb(234, 234, 239);
			_lblDrift.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblDrift.ForeColor = SystemColors.WindowText;
			_lblDrift.Location = new Point(370, 1);
			_lblDrift.Name = "_lblDrift";
			_lblDrift.Size = new Size(60, 23);
			_lblDrift.TabIndex = 48;
			_lblDrift.Text = "Drift";
			_lblDrift.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblMagneticVariation
			// 
			_lblMagneticVariation.BackColor = Color.FromArgb(234, 234, 239);
			_lblMagneticVariation.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblMagneticVariation.ForeColor = SystemColors.WindowText;
			_lblMagneticVariation.Location = new Point(323, 1);
			_lblMagneticVariation.Margin = new Padding(0);
			_lblMagneticVariation.Name = "_lblMagneticVariation";
			_lblMagneticVariation.Size = new Size(44, 48);
			_lblMagneticVariation.TabIndex = 47;
			_lblMagneticVariation.Text = "Mag Var";
			_lblMagneticVariation.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblWindVelocity
			// 
			_lblWindVelocity.BackColor = Color.FromArgb(234, 234, 239);
			_lblWindVelocity.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblWindVelocity.ForeColor = SystemColors.WindowText;
			_lblWindVelocity.Location = new Point(260, 1);
			_lblWindVelocity.Margin = new Padding(0);
			_lblWindVelocity.Name = "_lblWindVelocity";
			_lblWindVelocity.Size = new Size(60, 48);
			_lblWindVelocity.TabIndex = 47;
			_lblWindVelocity.Text = "Wind Velocity";
			_lblWindVelocity.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblPlanAlt
			// 
			_lblPlanAlt.BackColor = Color.FromArgb(234, 234, 239);
			_lblPlanAlt.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblPlanAlt.ForeColor = SystemColors.WindowText;
			_lblPlanAlt.Location = new Point(146, 26);
			_lblPlanAlt.Name = "_lblPlanAlt";
			_lblPlanAlt.Size = new Size(64, 23);
			_lblPlanAlt.SuppressAutomaticVocab = true;
			_lblPlanAlt.TabIndex = 46;
			_lblPlanAlt.Text = "Plan Alt";
			_lblPlanAlt.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblSafeAltitude
			// 
			_lblSafeAltitude.BackColor = Color.FromArgb(234, 234, 239);
			_lblSafeAltitude.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblSafeAltitude.ForeColor = SystemColors.WindowText;
			_lblSafeAltitude.Location = new Point(146, 1);
			_lblSafeAltitude.Margin = new Padding(0);
			_lblSafeAltitude.Name = "_lblSafeAltitude";
			_lblSafeAltitude.Size = new Size(64, 23);
			_lblSafeAltitude.SuppressAutomaticVocab = true;
			_lblSafeAltitude.TabIndex = 45;
			_lblSafeAltitude.Text = "Safe Alt";
			_lblSafeAltitude.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblTrueTrack
			// 
			_lblTrueTrack.BackColor = Color.FromArgb(234, 234, 239);
			_lblTrueTrack.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblTrueTrack.ForeColor = SystemColors.WindowText;
			_lblTrueTrack.Location = new Point(213, 1);
			_lblTrueTrack.Margin = new Padding(0);
			_lblTrueTrack.Name = "_lblTrueTrack";
			_lblTrueTrack.Size = new Size(44, 48);
			_lblTrueTrack.TabIndex = 44;
			_lblTrueTrack.Text = "True Track";
			_lblTrueTrack.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _lblFrom
			// 
			_lblFrom.BackColor = Color.FromArgb(234, 234, 239);
			_lblFrom.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblFrom.ForeColor = SystemColors.WindowText;
			_lblFrom.Location = new Point(29, 1);
			_lblFrom.Name = "_lblFrom";
			_lblFrom.Size = new Size(114, 23);
			_lblFrom.TabIndex = 44;
			_lblFrom.Text = "From";
			_lblFrom.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _globalLegOptionsPanel
			// 
			_globalLegOptionsPanel.BorderColor = Color.Black;
			_globalLegOptionsPanel.Controls.Add(_lblGlobalMagneticVariation);
			_globalLegOptionsPanel.Controls.Add(_lblAirspeed);
			_globalLegOptionsPanel.Controls.Add(_txtGlobalMagneticVariation);
			_globalLegOptionsPanel.Controls.Add(_txtAirspeed);
			_globalLegOptionsPanel.Dock = DockStyle.Top;
			_globalLegOptionsPanel.GradientEndColor = Color.FromArgb(224, 224, 224);
			_globalLegOptionsPanel.GradientStartColor = Color.Gray;
			_globalLegOptionsPanel.HtmlHeight = null;
			_globalLegOptionsPanel.HtmlWidth = null;
			_globalLegOptionsPanel.Image = null;
			_globalLegOptionsPanel.ImageLocation = new Point(4, 4);
			_globalLegOptionsPanel.Location = new Point(0, 0);
			_globalLegOptionsPanel.Name = "_globalLegOptionsPanel";
			_globalLegOptionsPanel.Size = new Size(854, 45);
			_globalLegOptionsPanel.TabIndex = 7;
			// 
			// _lblGlobalMagneticVariation
			// 
			_lblGlobalMagneticVariation.AutoSize = true;
			_lblGlobalMagneticVariation.BackColor = Color.Transparent;
			_lblGlobalMagneticVariation.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblGlobalMagneticVariation.ForeColor = SystemColors.WindowText;
			_lblGlobalMagneticVariation.Location = new Point(285, 15);
			_lblGlobalMagneticVariation.Name = "_lblGlobalMagneticVariation";
			_lblGlobalMagneticVariation.Size = new Size(131, 13);
			_lblGlobalMagneticVariation.TabIndex = 4;
			_lblGlobalMagneticVariation.Text = "Global Magnetic Variation:";
			// 
			// _lblAirspeed
			// 
			_lblAirspeed.AutoSize = true;
			_lblAirspeed.BackColor = Color.Transparent;
			_lblAirspeed.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblAirspeed.ForeColor = SystemColors.WindowText;
			_lblAirspeed.Location = new Point(12, 15);
			_lblAirspeed.Name = "_lblAirspeed";
			_lblAirspeed.Size = new Size(83, 13);
			_lblAirspeed.TabIndex = 3;
			_lblAirspeed.Text = "Cruise Airspeed:";
			// 
			// _txtGlobalMagneticVariation
			// 
			_txtGlobalMagneticVariation.AllowedContent = GarvelinTextBox.GarvelinTextBoxAllowedContent.Numeric;
			_txtGlobalMagneticVariation.AutoNormalise = false;
			_txtGlobalMagneticVariation.BackColor = Color.Transparent;
			_txtGlobalMagneticVariation.FormatString = "0";
			_txtGlobalMagneticVariation.HasError = false;
			_txtGlobalMagneticVariation.IsHtmlVisible = true;
			_txtGlobalMagneticVariation.Location = new Point(420, 12);
			_txtGlobalMagneticVariation.Margin = new Padding(0);
			_txtGlobalMagneticVariation.MaximumSize = new Size(1024, 20);
			_txtGlobalMagneticVariation.MinimumSize = new Size(34, 20);
			_txtGlobalMagneticVariation.Name = "_txtGlobalMagneticVariation";
			_txtGlobalMagneticVariation.ReadOnly = false;
			_txtGlobalMagneticVariation.ShowUnits = true;
			_txtGlobalMagneticVariation.Size = new Size(110, 20);
			_txtGlobalMagneticVariation.TabIndex = 2;
			_txtGlobalMagneticVariation.Units = BearingUnit.Degrees;
			_txtGlobalMagneticVariation.ValueChanged += new EventHandler(_txtGlobalMagneticVariation_TextChanged);
			// 
			// _txtAirspeed
			// 
			_txtAirspeed.AllowedContent = GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
			_txtAirspeed.BackColor = Color.Transparent;
			_txtAirspeed.FormatString = "0.#";
			_txtAirspeed.HasError = false;
			_txtAirspeed.IsHtmlVisible = true;
			_txtAirspeed.Location = new Point(101, 12);
			_txtAirspeed.Margin = new Padding(0);
			_txtAirspeed.MaximumSize = new Size(1024, 20);
			_txtAirspeed.MinimumSize = new Size(34, 20);
			_txtAirspeed.Name = "_txtAirspeed";
			_txtAirspeed.ReadOnly = true;
			_txtAirspeed.ShowUnits = true;
			_txtAirspeed.Size = new Size(94, 20);
			_txtAirspeed.TabIndex = 1;
			_txtAirspeed.Units = SpeedUnit.Knots;
			// 
			// _fuelPlanPanel
			// 
			_fuelPlanPanel.BorderStyle = BorderStyle.FixedSingle;
			_fuelPlanPanel.Controls.Add(_txtTotalFuelBurn);
			_fuelPlanPanel.Controls.Add(_txtReserveFuel);
			_fuelPlanPanel.Controls.Add(_txtTaxiFuel);
			_fuelPlanPanel.Controls.Add(_txtRouteFuelBurn);
			_fuelPlanPanel.Controls.Add(_lblTotalFuelBurn);
			_fuelPlanPanel.Controls.Add(_lblReserveFuel);
			_fuelPlanPanel.Controls.Add(_lblTaxiFuel);
			_fuelPlanPanel.Controls.Add(_lblRouteFuelBurn);
			_fuelPlanPanel.Dock = DockStyle.Bottom;
			_fuelPlanPanel.Location = new Point(0, 764);
			_fuelPlanPanel.Name = "_fuelPlanPanel";
			_fuelPlanPanel.Size = new Size(856, 30);
			_fuelPlanPanel.TabIndex = 8;
			// 
			// _txtTotalFuelBurn
			// 
			_txtTotalFuelBurn.AllowedContent = GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
			_txtTotalFuelBurn.BackColor = Color.FromArgb(230, 230, 235);
			_txtTotalFuelBurn.FormatString = "0.#";
			_txtTotalFuelBurn.HasError = false;
			_txtTotalFuelBurn.IsHtmlVisible = true;
			_txtTotalFuelBurn.Location = new Point(781, 5);
			_txtTotalFuelBurn.Margin = new Padding(0);
			_txtTotalFuelBurn.MaximumSize = new Size(1024, 20);
			_txtTotalFuelBurn.MinimumSize = new Size(34, 20);
			_txtTotalFuelBurn.Name = "_txtTotalFuelBurn";
			_txtTotalFuelBurn.ReadOnly = true;
			_txtTotalFuelBurn.Size = new Size(63, 20);
			_txtTotalFuelBurn.TabIndex = 55;
			_txtTotalFuelBurn.Units = VolumeUnit.Litres;
			// 
			// _txtReserveFuel
			// 
			_txtReserveFuel.AllowedContent = GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
			_txtReserveFuel.BackColor = Color.White;
			_txtReserveFuel.FormatString = "0.#";
			_txtReserveFuel.HasError = false;
			_txtReserveFuel.IsHtmlVisible = true;
			_txtReserveFuel.Location = new Point(537, 5);
			_txtReserveFuel.Margin = new Padding(0);
			_txtReserveFuel.MaximumSize = new Size(1024, 20);
			_txtReserveFuel.MinimumSize = new Size(34, 20);
			_txtReserveFuel.Name = "_txtReserveFuel";
			_txtReserveFuel.ReadOnly = false;
			_txtReserveFuel.ShowUnits = true;
			_txtReserveFuel.Size = new Size(83, 20);
			_txtReserveFuel.TabIndex = 54;
			_txtReserveFuel.Units = VolumeUnit.Litres;
			_txtReserveFuel.ValueChanged += new EventHandler(FuelBurn_Leave);
			_txtReserveFuel.Leave += new EventHandler(FuelBurn_Leave);
			// 
			// _txtTaxiFuel
			// 
			_txtTaxiFuel.AllowedContent = GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
			_txtTaxiFuel.BackColor = Color.White;
			_txtTaxiFuel.FormatString = "0.#";
			_txtTaxiFuel.HasError = false;
			_txtTaxiFuel.IsHtmlVisible = true;
			_txtTaxiFuel.Location = new Point(318, 5);
			_txtTaxiFuel.Margin = new Padding(0);
			_txtTaxiFuel.MaximumSize = new Size(1024, 20);
			_txtTaxiFuel.MinimumSize = new Size(34, 20);
			_txtTaxiFuel.Name = "_txtTaxiFuel";
			_txtTaxiFuel.ReadOnly = false;
			_txtTaxiFuel.ShowUnits = true;
			_txtTaxiFuel.Size = new Size(83, 20);
			_txtTaxiFuel.TabIndex = 53;
			_txtTaxiFuel.Units = VolumeUnit.Litres;
			_txtTaxiFuel.ValueChanged += new EventHandler(FuelBurn_Leave);
			_txtTaxiFuel.Leave += new EventHandler(FuelBurn_Leave);
			// 
			// _txtRouteFuelBurn
			// 
			_txtRouteFuelBurn.AllowedContent = GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
			_txtRouteFuelBurn.BackColor = Color.FromArgb(230, 230, 235);
			_txtRouteFuelBurn.FormatString = "0.#";
			_txtRouteFuelBurn.HasError = false;
			_txtRouteFuelBurn.IsHtmlVisible = true;
			_txtRouteFuelBurn.Location = new Point(112, 5);
			_txtRouteFuelBurn.Margin = new Padding(0);
			_txtRouteFuelBurn.MaximumSize = new Size(1024, 20);
			_txtRouteFuelBurn.MinimumSize = new Size(34, 20);
			_txtRouteFuelBurn.Name = "_txtRouteFuelBurn";
			_txtRouteFuelBurn.ReadOnly = true;
			_txtRouteFuelBurn.ShowUnits = true;
			_txtRouteFuelBurn.Size = new Size(83, 20);
			_txtRouteFuelBurn.TabIndex = 7;
			_txtRouteFuelBurn.Units = VolumeUnit.Litres;
			// 
			// _lblTotalFuelBurn
			// 
			_lblTotalFuelBurn.BackColor = Color.Transparent;
			_lblTotalFuelBurn.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblTotalFuelBurn.ForeColor = SystemColors.WindowText;
			_lblTotalFuelBurn.Location = new Point(675, 5);
			_lblTotalFuelBurn.Name = "_lblTotalFuelBurn";
			_lblTotalFuelBurn.Size = new Size(100, 18);
			_lblTotalFuelBurn.TabIndex = 52;
			_lblTotalFuelBurn.Text = "Total Fuel Burn:";
			_lblTotalFuelBurn.TextAlign = ContentAlignment.MiddleRight;
			// 
			// _lblReserveFuel
			// 
			_lblReserveFuel.BackColor = Color.Transparent;
			_lblReserveFuel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblReserveFuel.ForeColor = SystemColors.WindowText;
			_lblReserveFuel.Location = new Point(431, 5);
			_lblReserveFuel.Name = "_lblReserveFuel";
			_lblReserveFuel.Size = new Size(100, 18);
			_lblReserveFuel.TabIndex = 50;
			_lblReserveFuel.Text = "Reserve Fuel:";
			_lblReserveFuel.TextAlign = ContentAlignment.MiddleRight;
			// 
			// _lblTaxiFuel
			// 
			_lblTaxiFuel.BackColor = Color.Transparent;
			_lblTaxiFuel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblTaxiFuel.ForeColor = SystemColors.WindowText;
			_lblTaxiFuel.Location = new Point(212, 5);
			_lblTaxiFuel.Name = "_lblTaxiFuel";
			_lblTaxiFuel.Size = new Size(100, 18);
			_lblTaxiFuel.TabIndex = 48;
			_lblTaxiFuel.Text = "Fuel For Taxi:";
			_lblTaxiFuel.TextAlign = ContentAlignment.MiddleRight;
			// 
			// _lblRouteFuelBurn
			// 
			_lblRouteFuelBurn.BackColor = Color.Transparent;
			_lblRouteFuelBurn.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			_lblRouteFuelBurn.ForeColor = SystemColors.WindowText;
			_lblRouteFuelBurn.Location = new Point(6, 5);
			_lblRouteFuelBurn.Name = "_lblRouteFuelBurn";
			_lblRouteFuelBurn.Size = new Size(100, 18);
			_lblRouteFuelBurn.TabIndex = 2;
			_lblRouteFuelBurn.Text = "Route Fuel Burn:";
			_lblRouteFuelBurn.TextAlign = ContentAlignment.MiddleRight;
			// 
			// RoutePlannerControl
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(_mainPanel);
			Name = "RoutePlannerControl";
			Size = new Size(978, 823);
			_mainPanel.ResumeLayout(false);
			_borderPanel.ResumeLayout(false);
			_contentPanel.ResumeLayout(false);
			_airfieldInfoAndRouteLegsSplitContainer.Panel1.ResumeLayout(false);
			_airfieldInfoAndRouteLegsSplitContainer.Panel2.ResumeLayout(false);
			_airfieldInfoAndRouteLegsSplitContainer.ResumeLayout(false);
			_airfieldInfoPanel.ResumeLayout(false);
			_airfieldInfoTitlePanel.ResumeLayout(false);
			_titlePanel.ResumeLayout(false);
			_titlePanel.PerformLayout();
			_legsPanel.ResumeLayout(false);
			_legsFlowLayoutPanel.ResumeLayout(false);
			_totalsPanel.ResumeLayout(false);
			_legsTitlesPanel.ResumeLayout(false);
			_globalLegOptionsPanel.ResumeLayout(false);
			_globalLegOptionsPanel.PerformLayout();
			_fuelPlanPanel.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
