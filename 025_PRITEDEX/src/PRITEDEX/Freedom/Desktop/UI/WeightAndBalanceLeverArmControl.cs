/*
 * Shows one loading station of the weight and balance sheet and keeps its figures in step with the
 * take-off weight. Populate stores the station and the flight hours, fills the fields and calls
 * CalculateMoment; each later edit of the take-off weight recalculates and raises ValueChanged.
 * CalculateMoment sets the four weight and moment properties and writes the landing weight and the
 * take-off moment back into the row. ToHtml wraps the row's child controls in a div.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Garvelin.Components.Common;
using Garvelin.Desktop.Controls;
using Garvelin.Desktop.Controls.Html;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// One row of the weight and balance sheet: a loading station with its take-off weight, its
    /// landing weight (less what it burns over the route time when its weight varies), its arm and
    /// its take-off moment. A station with a fixed default take-off weight cannot be edited.
    /// </summary>
    public class WeightAndBalanceLeverArmControl : UserControl, IHtmlConvertible
    {
        private WeightBalanceArm _arm;
        private float _hours;

        public WeightAndBalanceLeverArmControl()
        {
            InitializeComponent();
            // The moment is recalculated before ValueChanged is raised, so listeners read the new
            // take-off moment and landing figures.
            _txtTakeoffWeight.ValueChanged += (sender, e) =>
            {
                CalculateMoment();
                if (ValueChanged != null)
                {
                    ValueChanged(this, EventArgs.Empty);
                }
            };
        }

        /// <summary>
        /// Raised when the take-off weight is edited.
        /// </summary>
        public event EventHandler ValueChanged;

        public Weight TakeoffWeight { get; private set; }

        public Weight LandingWeight { get; private set; }

        public Moment TakeoffMoment { get; private set; }

        public Moment LandingMoment { get; private set; }

        /// <summary>
        /// Valid only after Populate has set the station.
        /// </summary>
        public Distance ArmLength
        {
            get { return _arm.Arm; }
        }

        /// <summary>
        /// Shows the station for a flight of the given hours.
        /// </summary>
        public void Populate(WeightBalanceArm arm, float hours)
        {
            // Set before the take-off weight below, because setting that value may raise
            // ValueChanged, whose handler calls CalculateMoment, which reads these fields.
            _arm = arm;
            _hours = hours;

            _lblDescription.Text = arm.Description;
            _txtTakeoffWeight.Units = UnitSettings.Current.LeverArmWeightUnit;
            _txtLandingWeight.Units = UnitSettings.Current.LeverArmWeightUnit;
            _txtArm.Units = UnitSettings.Current.LeverArmLengthUnit;
            _txtTakeoffWeight.Value = arm.DefaultWeight;
            // A fixed-default station keeps its default weight, since the user cannot change it.
            _txtTakeoffWeight.ReadOnly = arm.IsFixedDefaultTakeoffWeight;
            _txtArm.Value = arm.Arm;

            CalculateMoment();
        }

        /// <summary>
        /// Works out the landing weight and both moments from the take-off weight shown.
        /// </summary>
        public void CalculateMoment()
        {
            TakeoffWeight = _txtTakeoffWeight.Value;
            // A station of varying weight subtracts its burn over the flight: 100 take-off, 20 per
            // hour over 1.5 hours gives 70. Any other station lands at its take-off weight.
            LandingWeight = _arm.IsVaryingWeight ? TakeoffWeight - _arm.ConsumptionPerHour * _hours : TakeoffWeight;
            TakeoffMoment = _arm.GetMoment(TakeoffWeight);
            LandingMoment = _arm.GetMoment(LandingWeight);

            _txtLandingWeight.Value = LandingWeight;
            // Shown in the lever-arm length and weight units, rounded to a whole number.
            _lblMoment.Text = TakeoffMoment.GetMoment(UnitSettings.Current.LeverArmLengthUnit, UnitSettings.Current.LeverArmWeightUnit).ToString("0");
        }

        public string ToHtml(HtmlConvertor convertor)
        {
            StringBuilder sb = new StringBuilder();
            // The div takes the row's pixel height.
            sb.AppendFormat("<div class=\"WeightAndBalanceLeverArmControl\" style=\"height:{0}px; width:100%\">" + Environment.NewLine, Height);
            convertor.GenerateForControls(sb, Controls);
            sb.AppendLine("</div>");
            return sb.ToString();
        }

        #region FormerDesignerCode

        private GarvelinLabel _lblDescription;
        private WeightEntryControl _txtTakeoffWeight;
        private WeightEntryControl _txtLandingWeight;
        private DistanceEntryControl _txtArm;
        private GarvelinLabel _lblMoment;

        private void InitializeComponent()
        {
            _lblDescription = new GarvelinLabel();
            _txtTakeoffWeight = new WeightEntryControl();
            _txtLandingWeight = new WeightEntryControl();
            _txtArm = new DistanceEntryControl();
            _lblMoment = new GarvelinLabel();
            SuspendLayout();
            //
            // _lblDescription
            //
            _lblDescription.BackColor = Color.Transparent;
            _lblDescription.Location = new Point(3, 3);
            _lblDescription.Name = "_lblDescription";
            _lblDescription.Size = new Size(132, 20);
            _lblDescription.SuppressAutomaticVocab = true;
            _lblDescription.TextAlign = ContentAlignment.MiddleLeft;
            //
            // _txtTakeoffWeight
            //
            _txtTakeoffWeight.Location = new Point(141, 3);
            _txtTakeoffWeight.Name = "_txtTakeoffWeight";
            _txtTakeoffWeight.Size = new Size(66, 20);
            _txtTakeoffWeight.TextAlign = HorizontalAlignment.Right;
            //
            // _txtLandingWeight
            //
            _txtLandingWeight.Location = new Point(211, 3);
            _txtLandingWeight.Name = "_txtLandingWeight";
            _txtLandingWeight.ReadOnly = true;
            _txtLandingWeight.Size = new Size(66, 20);
            _txtLandingWeight.TextAlign = HorizontalAlignment.Right;
            //
            // _txtArm
            //
            _txtArm.Location = new Point(283, 3);
            _txtArm.Name = "_txtArm";
            _txtArm.ReadOnly = true;
            _txtArm.Size = new Size(75, 20);
            _txtArm.TextAlign = HorizontalAlignment.Right;
            //
            // _lblMoment
            //
            _lblMoment.BackColor = Color.Transparent;
            _lblMoment.Location = new Point(364, 3);
            _lblMoment.Name = "_lblMoment";
            _lblMoment.Size = new Size(84, 20);
            _lblMoment.SuppressAutomaticVocab = true;
            _lblMoment.TextAlign = ContentAlignment.MiddleRight;
            //
            // WeightAndBalanceLeverArmControl
            //
            Controls.Add(_lblDescription);
            Controls.Add(_txtTakeoffWeight);
            Controls.Add(_txtLandingWeight);
            Controls.Add(_txtArm);
            Controls.Add(_lblMoment);
            Margin = new Padding(0);
            Name = "WeightAndBalanceLeverArmControl";
            Size = new Size(455, 26);
            ResumeLayout(false);
        }

        #endregion
    }
}
