/*
 * Displays weight and balance for the selected aircraft on a route plan: a top-down list of
 * lever-arm rows on the left and a graph of takeoff and landing centre of gravity against the
 * aircraft's envelope. Populate rebuilds the rows in order (empty aircraft, fuel, then the
 * aircraft's own arms). Each row's ValueChanged reruns CalculateMoments, which totals weights and
 * moments over all rows and passes the results to the graph. RouteHourlyFuelConsumption and
 * SafetyMarginFuel are read by Populate, so they should be set before it is called. ToHtml writes
 * the graph to a PNG file and embeds it beside the converted rows.
 */
using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;
using PRITEDEX.Freedom.RoutePlanning;
using PRITEDEX.Freedom.Settings;
using PRITEDEX.Freedom.Service;
using Garvelin.Components.Common;
using Garvelin.Desktop.Controls.Html;
using Garvelin.Desktop.Controls;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class WeightAndBalanceControl : UserControl, IHtmlConvertible
    {
        /// <summary>
        /// Fuel volume burned per hour; Populate multiplies it by the route's total hours to get
        /// the default fuel load.
        /// </summary>
        private Volume _routeHourlyFuelConsumption;
        /// <summary>
        /// Extra fuel volume added on top of the route's burn when the default fuel load is
        /// computed.
        /// </summary>
        private Volume _safetyMarginFuel;
        /// <summary>
        /// Holds the fuel row created by the latest Populate that had a selected aircraft.
        /// </summary>
        private WeightAndBalanceLeverArmControl _fuelWeightAndBalanceLeverArmControl;
        /// <summary>
        /// Route plan from the latest non-null Populate. AddLeverArm reads its total time, so
        /// AddLeverArm fails if no plan has been populated yet.
        /// </summary>
        private RoutePlan _routePlan;

        public WeightAndBalanceControl()
        {
            InitializeComponent();
            // Theme colours replace the gray-to-gainsboro gradient set in InitializeComponent.
            _leverArmTitlesPanel.GradientStartColor = GarvelinTheme.InactiveItemGradient1;
            _leverArmTitlesPanel.GradientEndColor = GarvelinTheme.InactiveItemGradient2;
            // UnitSettings.Current outlives this control, so OnDisposed removes this handler;
            // otherwise the settings would keep the disposed control alive and keep calling
            // Populate on it.
            UnitSettings.Current.PreSave += UnitSettingsPreSave;
            Disposed += OnDisposed;
            // Header labels embed the current weight and length unit names; Populate sets them
            // again so a unit change shows up.
            _lblWeightBalanceLeverArmWeight.Text = VocabularyService.Instance.GetFormat("GarvelinMainForm._lblWeightBalanceLeverArmWeight", VocabularyService.Instance.GetEnumText(UnitSettings.Current.LeverArmWeightUnit, true));
            _lblWeightBalanceLeverArmArm.Text = VocabularyService.Instance.GetFormat("GarvelinMainForm._lblWeightBalanceLeverArmArm", VocabularyService.Instance.GetEnumText(UnitSettings.Current.LeverArmLengthUnit, true));
        }

        private void OnDisposed(object sender, EventArgs e)
        {
            UnitSettings.Current.PreSave -= UnitSettingsPreSave;
        }

        private void UnitSettingsPreSave(object sender, EventArgs e)
        {
            // Rebuilds from the route planner tab's current plan whenever unit settings are about
            // to be saved; a null plan leaves everything unchanged.
            Populate(RoutePlannerTab.RoutePlannerControl.RoutePlan);
        }

        public void Populate([CanBeNull] RoutePlan routePlan)
        {
            // A null plan leaves the existing rows, labels and graph untouched.
            if (routePlan == null)
            {
                return;
            }

            _lblWeightBalanceLeverArmWeight.Text = VocabularyService.Instance.GetFormat("GarvelinMainForm._lblWeightBalanceLeverArmWeight", VocabularyService.Instance.GetEnumText(UnitSettings.Current.LeverArmWeightUnit, true));
            _lblWeightBalanceLeverArmArm.Text = VocabularyService.Instance.GetFormat("GarvelinMainForm._lblWeightBalanceLeverArmArm", VocabularyService.Instance.GetEnumText(UnitSettings.Current.LeverArmLengthUnit, true));
            _routePlan = routePlan;
            // All rows are removed and the header panel is re-added first, so it stays at the top
            // of the top-down flow.
            _leverArmsFlowLayoutPanel.Controls.Clear();
            _leverArmsFlowLayoutPanel.Controls.Add(_leverArmTitlesPanel);

            var aircraft = AircraftManager.SelectedAircraft;
            // With no selected aircraft the list keeps only the header, while the graph keeps its
            // previous envelope and values.
            if (aircraft != null)
            {
                _graph.GraphInfo = new WeightAndBalanceGraphInfo
                {
                    CentreOfGravityMax = aircraft.CentreOfGravityMax,
                    CentreOfGravityMin = aircraft.CentreOfGravityMin,
                    WeightMaxCentreOfGravityMin = aircraft.LowestCentreOfGravityAtMaxWeight,
                    WeightMax = aircraft.MaximumTakeoffWeight,
                    WeightMin = aircraft.EmptyWeight,
                    CentreOfGravityMinWeightMax = aircraft.MaxWeightAtMinCentreOfGravity
                };

                AddLeverArm(new WeightBalanceArm
                {
                    DefaultWeight = aircraft.EmptyWeight,
                    Arm = aircraft.EmptyCentreOfGravity,
                    IsVaryingWeight = false,
                    Description = VocabularyService.Instance.GetText("WeightAndBalance.AircraftEmptyWeightTitle"),
                    IsFixedDefaultTakeoffWeight = true,
                });

                // Default fuel is the route burn plus margin, converted to weight by fuel type.
                // Example: 30 per hour for 2.5 hours plus a 15 margin gives 30 × 2.5 + 15 = 90
                // volume units before conversion.
                _fuelWeightAndBalanceLeverArmControl = AddLeverArm(new WeightBalanceArm
                {
                    DefaultWeight = new Fuel(aircraft.FuelType, (_routeHourlyFuelConsumption * (float)_routePlan.TotalTime.TotalHours) + _safetyMarginFuel).Weight,
                    Arm = aircraft.FuelArm,
                    IsVaryingWeight = true,
                    Description = VocabularyService.Instance.GetText("WeightAndBalance.AircraftFuelWeightTitle"),
                    IsFixedDefaultTakeoffWeight = true,
                    ConsumptionPerHour = new Fuel(aircraft.FuelType, _routeHourlyFuelConsumption).Weight
                });

                foreach (WeightBalanceArm arm in aircraft.WeightBalanceArms)
                {
                    AddLeverArm(arm);
                }

                // Computed once here so the graph matches the freshly built rows before any row
                // raises ValueChanged.
                CalculateMoments();
            }
        }

        internal void CalculateMoments()
        {
            float landingMoment = 0;
            float takeoffMoment = 0;
            Weight landingWeight = Weight.Zero;
            Weight takeoffWeight = Weight.Zero;
            Distance totalWeightAndBalanceArmLength = Distance.Zero;

            // The header panel is also in this collection; the type check skips it and any other
            // non-row control.
            foreach (Control control in _leverArmsFlowLayoutPanel.Controls)
            {
                var leverArmControl = control as WeightAndBalanceLeverArmControl;
                if (leverArmControl != null)
                {
                    leverArmControl.CalculateMoment();
                    // Moments are summed in centimetre-kilograms so that dividing by kilograms
                    // below yields centimetres. Example: 600 kg at 100 cm plus 100 kg at 120 cm
                    // gives 72000 / 700 ≈ 102.9 cm.
                    takeoffMoment += leverArmControl.TakeoffMoment.GetMoment(DistanceUnit.Centimetres, WeightUnit.Kilograms);
                    landingMoment += leverArmControl.LandingMoment.GetMoment(DistanceUnit.Centimetres, WeightUnit.Kilograms);
                    takeoffWeight += leverArmControl.TakeoffWeight;
                    landingWeight += leverArmControl.LandingWeight;
                    totalWeightAndBalanceArmLength += leverArmControl.ArmLength;
                }
            }

            // Skipping when either total is zero avoids dividing by zero; the graph keeps its
            // previous centre of gravity and weights.
            if ((landingWeight == Weight.Zero) || (takeoffWeight == Weight.Zero))
            {
                return;
            }

            _graph.LandingCofG = new Distance(landingMoment / landingWeight.Kgs, DistanceUnit.Centimetres);
            _graph.TakeoffCofG = new Distance(takeoffMoment / takeoffWeight.Kgs, DistanceUnit.Centimetres);
            _graph.LandingWeight = landingWeight;
            _graph.TakeoffWeight = takeoffWeight;
            _graph.Refresh();
        }

        /// <summary>
        /// Passes the route's total hours so the row can derive its landing weight, and hooks the
        /// row's ValueChanged so any edit recomputes every row's moment and the graph.
        /// </summary>
        public WeightAndBalanceLeverArmControl AddLeverArm(WeightBalanceArm arm)
        {
            var control = new WeightAndBalanceLeverArmControl();
            control.Populate(arm, (float)_routePlan.TotalTime.TotalHours);
            control.ValueChanged += delegate
            {
                CalculateMoments();
            };

            _leverArmsFlowLayoutPanel.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// Read only when Populate builds the fuel row; changing it later has no effect until
        /// Populate runs again.
        /// </summary>
        public Volume RouteHourlyFuelConsumption
        {
            get
            {
                return _routeHourlyFuelConsumption;
            }
            set
            {
                _routeHourlyFuelConsumption = value;
            }
        }

        /// <summary>
        /// Like RouteHourlyFuelConsumption, used only by the next Populate.
        /// </summary>
        public Volume SafetyMarginFuel
        {
            get
            {
                return _safetyMarginFuel;
            }
            set
            {
                _safetyMarginFuel = value;
            }
        }

        /// <summary>
        /// Generates the HTML for the weight and balance table and graph.
        /// </summary>
        /// <returns>
        /// HTML containing the weight and balance details.
        /// </returns>
        public string ToHtml(HtmlConvertor convertor)
        {
            // The same file name is used on every call, so each export overwrites the previous
            // image.
            var fileName = Path.Combine(Application.UserAppDataPath, "FastPlanWeightBalanceGraph.png");
            using (Bitmap bitmap = new Bitmap(_graph.Width, _graph.Height))
            {
                // Captures the graph at its current on-screen size, including whatever values the
                // last CalculateMoments set.
                _graph.DrawToBitmap(bitmap, new Rectangle(0, 0, _graph.Width, _graph.Height));
                bitmap.Save(fileName, ImageFormat.Png);
            }

            StringBuilder sb = new StringBuilder();
            // A two-cell table puts the converted lever-arm list on the left and the graph image
            // on the right.
            sb.AppendLine("<table><tr><td><div id=\"leverArmsFlowLayoutPanel\">");
            convertor.GenerateForControl(sb, _leverArmsFlowLayoutPanel);
            sb.AppendLine("</div></td>");
            sb.AppendLine("<td><div id=\"weightBalanceGraph\">");
            // The image is shown at 75% of the on-screen size; for example, a 481 × 303 graph
            // appears as 360 × 227 pixels.
            sb.AppendFormat("<img src=\"file://{0}\" style=\"width:{1}px; height:{2}px\" />", fileName, (int)(_graph.Width * 0.75), (int)(_graph.Height * 0.75));
            sb.AppendLine("</div></td></tr></table>");
            return sb.ToString();
        }

        #region FomerDesignerCode
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container when there is one; child controls are
            // disposed by the base class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer Generated Code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._leverArmsDropShadowContentPanel = new DropShadowContentPanel();
            this._leverArmsFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._leverArmTitlesPanel = new Garvelin.Desktop.Controls.GradientPanel();
            this._lblWeightBalanceLeverArmArm = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblWeightBalanceLeverArmWeight = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblWeightBalanceLeverArmTitle = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblWeightBalanceLeverArmMoment = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._graphDropShadowContentPanel = new DropShadowContentPanel();
            this._graph = new WeightAndBalanceGraph();
            this._leverArmsDropShadowContentPanel.SuspendLayout();
            this._leverArmsFlowLayoutPanel.SuspendLayout();
            this._leverArmTitlesPanel.SuspendLayout();
            this._graphDropShadowContentPanel.SuspendLayout();
            this.SuspendLayout();
            //
            //_leverArmsDropShadowContentPanel
            //
            this._leverArmsDropShadowContentPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this._leverArmsDropShadowContentPanel.Controls.Add(this._leverArmsFlowLayoutPanel);
            this._leverArmsDropShadowContentPanel.DropShadowContent = null;
            this._leverArmsDropShadowContentPanel.HtmlHeight = null;
            this._leverArmsDropShadowContentPanel.HtmlWidth = null;
            this._leverArmsDropShadowContentPanel.Location = new System.Drawing.Point(13, 343);
            this._leverArmsDropShadowContentPanel.Name = "_leverArmsDropShadowContentPanel";
            this._leverArmsDropShadowContentPanel.RoundCornerRadius = 10;
            this._leverArmsDropShadowContentPanel.ShadowOffSet = 10;
            this._leverArmsDropShadowContentPanel.Size = new System.Drawing.Size(491, 255);
            this._leverArmsDropShadowContentPanel.TabIndex = 2;
            //
            //_leverArmsFlowLayoutPanel
            //
            this._leverArmsFlowLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this._leverArmsFlowLayoutPanel.AutoScroll = true;
            this._leverArmsFlowLayoutPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._leverArmsFlowLayoutPanel.Controls.Add(this._leverArmTitlesPanel);
            this._leverArmsFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this._leverArmsFlowLayoutPanel.Location = new System.Drawing.Point(1, 1);
            this._leverArmsFlowLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this._leverArmsFlowLayoutPanel.Name = "_leverArmsFlowLayoutPanel";
            this._leverArmsFlowLayoutPanel.Size = new System.Drawing.Size(482, 245);
            this._leverArmsFlowLayoutPanel.TabIndex = 0;
            this._leverArmsFlowLayoutPanel.WrapContents = false;
            //
            //_leverArmTitlesPanel
            //
            this._leverArmTitlesPanel.BorderColor = System.Drawing.Color.Gray;
            this._leverArmTitlesPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._leverArmTitlesPanel.Controls.Add(this._lblWeightBalanceLeverArmArm);
            this._leverArmTitlesPanel.Controls.Add(this._lblWeightBalanceLeverArmWeight);
            this._leverArmTitlesPanel.Controls.Add(this._lblWeightBalanceLeverArmTitle);
            this._leverArmTitlesPanel.Controls.Add(this._lblWeightBalanceLeverArmMoment);
            this._leverArmTitlesPanel.GradientEndColor = System.Drawing.Color.Gainsboro;
            this._leverArmTitlesPanel.GradientStartColor = System.Drawing.Color.Gray;
            this._leverArmTitlesPanel.HtmlHeight = null;
            this._leverArmTitlesPanel.HtmlWidth = null;
            this._leverArmTitlesPanel.Image = null;
            this._leverArmTitlesPanel.ImageLocation = new System.Drawing.Point(4, 4);
            this._leverArmTitlesPanel.Location = new System.Drawing.Point(0, 0);
            this._leverArmTitlesPanel.Margin = new System.Windows.Forms.Padding(0);
            this._leverArmTitlesPanel.Name = "_leverArmTitlesPanel";
            this._leverArmTitlesPanel.Size = new System.Drawing.Size(455, 28);
            this._leverArmTitlesPanel.TabIndex = 0;
            //
            //_lblWeightBalanceLeverArmArm
            //
            this._lblWeightBalanceLeverArmArm.BackColor = System.Drawing.Color.Transparent;
            this._lblWeightBalanceLeverArmArm.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._lblWeightBalanceLeverArmArm.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblWeightBalanceLeverArmArm.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblWeightBalanceLeverArmArm.Location = new System.Drawing.Point(283, 3);
            this._lblWeightBalanceLeverArmArm.Name = "_lblWeightBalanceLeverArmArm";
            this._lblWeightBalanceLeverArmArm.Size = new System.Drawing.Size(75, 20);
            this._lblWeightBalanceLeverArmArm.SuppressAutomaticVocab = true;
            this._lblWeightBalanceLeverArmArm.TabIndex = 11;
            this._lblWeightBalanceLeverArmArm.Text = "Arm";
            this._lblWeightBalanceLeverArmArm.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            //_lblWeightBalanceLeverArmWeight
            //
            this._lblWeightBalanceLeverArmWeight.BackColor = System.Drawing.Color.Transparent;
            this._lblWeightBalanceLeverArmWeight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._lblWeightBalanceLeverArmWeight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblWeightBalanceLeverArmWeight.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblWeightBalanceLeverArmWeight.Location = new System.Drawing.Point(141, 3);
            this._lblWeightBalanceLeverArmWeight.Name = "_lblWeightBalanceLeverArmWeight";
            this._lblWeightBalanceLeverArmWeight.Size = new System.Drawing.Size(136, 20);
            this._lblWeightBalanceLeverArmWeight.SuppressAutomaticVocab = true;
            this._lblWeightBalanceLeverArmWeight.TabIndex = 9;
            this._lblWeightBalanceLeverArmWeight.Text = "Weight";
            this._lblWeightBalanceLeverArmWeight.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            //_lblWeightBalanceLeverArmTitle
            //
            this._lblWeightBalanceLeverArmTitle.BackColor = System.Drawing.Color.Transparent;
            this._lblWeightBalanceLeverArmTitle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._lblWeightBalanceLeverArmTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblWeightBalanceLeverArmTitle.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblWeightBalanceLeverArmTitle.Location = new System.Drawing.Point(3, 3);
            this._lblWeightBalanceLeverArmTitle.Name = "_lblWeightBalanceLeverArmTitle";
            this._lblWeightBalanceLeverArmTitle.Size = new System.Drawing.Size(132, 20);
            this._lblWeightBalanceLeverArmTitle.TabIndex = 5;
            this._lblWeightBalanceLeverArmTitle.Text = "Title";
            this._lblWeightBalanceLeverArmTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            //_lblWeightBalanceLeverArmMoment
            //
            this._lblWeightBalanceLeverArmMoment.BackColor = System.Drawing.Color.Transparent;
            this._lblWeightBalanceLeverArmMoment.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._lblWeightBalanceLeverArmMoment.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblWeightBalanceLeverArmMoment.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblWeightBalanceLeverArmMoment.Location = new System.Drawing.Point(364, 3);
            this._lblWeightBalanceLeverArmMoment.Name = "_lblWeightBalanceLeverArmMoment";
            this._lblWeightBalanceLeverArmMoment.Size = new System.Drawing.Size(84, 20);
            this._lblWeightBalanceLeverArmMoment.TabIndex = 8;
            this._lblWeightBalanceLeverArmMoment.Text = "Moment";
            this._lblWeightBalanceLeverArmMoment.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            //_graphDropShadowContentPanel
            //
            this._graphDropShadowContentPanel.Controls.Add(this._graph);
            this._graphDropShadowContentPanel.DropShadowContent = null;
            this._graphDropShadowContentPanel.HtmlHeight = null;
            this._graphDropShadowContentPanel.HtmlWidth = null;
            this._graphDropShadowContentPanel.Location = new System.Drawing.Point(13, 13);
            this._graphDropShadowContentPanel.Name = "_graphDropShadowContentPanel";
            this._graphDropShadowContentPanel.Padding = new System.Windows.Forms.Padding(1, 1, 10, 10);
            this._graphDropShadowContentPanel.RoundCornerRadius = 10;
            this._graphDropShadowContentPanel.ShadowOffSet = 10;
            this._graphDropShadowContentPanel.Size = new System.Drawing.Size(492, 314);
            this._graphDropShadowContentPanel.TabIndex = 1;
            //
            //_graph
            //
            this._graph.Dock = System.Windows.Forms.DockStyle.Fill;
            this._graph.GraphInfo = null;
            this._graph.HasBorder = true;
            this._graph.Location = new System.Drawing.Point(1, 1);
            this._graph.MinimumSize = new System.Drawing.Size(400, 200);
            this._graph.Name = "_graph";
            this._graph.Size = new System.Drawing.Size(481, 303);
            this._graph.TabIndex = 0;
            this._graph.Text = "_weightAndBalanceGraph";
            //
            //WeightAndBalanceControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._leverArmsDropShadowContentPanel);
            this.Controls.Add(this._graphDropShadowContentPanel);
            this.Name = "WeightAndBalanceControl";
            this.Size = new System.Drawing.Size(516, 601);
            this._leverArmsDropShadowContentPanel.ResumeLayout(false);
            this._leverArmsFlowLayoutPanel.ResumeLayout(false);
            this._leverArmTitlesPanel.ResumeLayout(false);
            this._graphDropShadowContentPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        private WeightAndBalanceGraph _graph;
        /// <summary>
        /// Holds the header panel first, then one lever-arm row per arm; CalculateMoments and
        /// ToHtml both read its children.
        /// </summary>
        private System.Windows.Forms.FlowLayoutPanel _leverArmsFlowLayoutPanel;

        private System.ComponentModel.IContainer components;
        private GradientPanel _leverArmTitlesPanel;
        private GarvelinLabel _lblWeightBalanceLeverArmTitle;
        private GarvelinLabel _lblWeightBalanceLeverArmMoment;
        private GarvelinLabel _lblWeightBalanceLeverArmWeight;
        private GarvelinLabel _lblWeightBalanceLeverArmArm;
        private DropShadowContentPanel _graphDropShadowContentPanel;
        private DropShadowContentPanel _leverArmsDropShadowContentPanel;
        #endregion
    }
}
