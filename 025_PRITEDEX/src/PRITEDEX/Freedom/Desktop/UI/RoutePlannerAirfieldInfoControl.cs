/*
 * Edits one airfield information record as a single row of text boxes, and lets the parent route
 * planner add or remove rows. The two-argument constructor stores the parent and the record, then
 * fills the boxes through Populate. Save later parses each box back into the same record. Populate
 * shows zero (or a negative runway) as an empty box, and Save skips any box that fails to parse,
 * so a value the user cleared keeps its old value. ToHtml renders the row's child controls inside
 * a div whose height matches the control.
 */
using System;
using System.Drawing.Text;
using System.Text;
using System.Windows.Forms;
using Garvelin.Desktop;
using Garvelin.Desktop.Controls;
using Garvelin.Desktop.Controls.Html;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public partial class RoutePlannerAirfieldInfoControl : UserControl, IHtmlConvertible
    {
        /// <summary>
        /// Owning planner, which supplies row colours and handles add and remove requests; it is
        /// unset when the parameterless constructor is used.
        /// </summary>
        private readonly RoutePlannerControl _parentRoutePlanner;
        /// <summary>
        /// Record shown by this row; Save writes back into this same instance rather than making a
        /// copy.
        /// </summary>
        private readonly RoutePlanning.RoutePlanAirfieldInformation _airfieldInfo;

        /// <summary>
        /// Builds only the layout; no record is attached, so Populate, Save and the buttons need
        /// the other constructor.
        /// </summary>
        public RoutePlannerAirfieldInfoControl()
        {
            this.InitializeComponent();
        }

        public RoutePlannerAirfieldInfoControl(RoutePlannerControl parentRoutePlanner, RoutePlanning.RoutePlanAirfieldInformation airfieldInfo)
            : this()
        {
            _parentRoutePlanner = parentRoutePlanner;
            _airfieldInfo = airfieldInfo;
            // Runs after InitializeComponent (through this()), because it writes into text boxes
            // that must already exist.
            this.Populate();
        }

        private void Populate()
        {
            // A negative runway number means none is set; zero counts as a real runway here,
            // unlike the zero checks below.
            _txtActiveRunway.Text = _airfieldInfo.RunwayNumber < 0 ? "" : _airfieldInfo.RunwayNumber.ToString();
            _txtAirfieldIcaoCode.Text = _airfieldInfo.IcaoCode;
            // The ".000" format always gives three decimals and no leading zero, e.g. 118.5
            // becomes "118.500" and 0.5 becomes ".500".
            _txtApproachFrequency.Text = _airfieldInfo.ApproachFrequency == decimal.Zero ? "" : _airfieldInfo.ApproachFrequency.ToString(".000");
            _txtAtisFrequency.Text = _airfieldInfo.AtisFrequency == decimal.Zero ? "" : _airfieldInfo.AtisFrequency.ToString(".000");
            _txtAtisInfoLetter.Text = _airfieldInfo.AtisInfo.ToString();
            _txtCloudBase.Text = _airfieldInfo.CloudBaseFeet == 0 ? "" : _airfieldInfo.CloudBaseFeet.ToString();
            _txtDewPoint.Text = _airfieldInfo.DewPointDegreeesCelsius == 0 ? "" : _airfieldInfo.DewPointDegreeesCelsius.ToString();
            _txtGroundFrequency.Text = _airfieldInfo.GroundFrequency == decimal.Zero ? "" : _airfieldInfo.GroundFrequency.ToString(".000");
            _txtQfe.Text = _airfieldInfo.Qfe == 0 ? "" : _airfieldInfo.Qfe.ToString();
            _txtQnh.Text = _airfieldInfo.Qnh == 0 ? "" : _airfieldInfo.Qnh.ToString();
            _txtTemperature.Text = _airfieldInfo.TemperatureDegreesCelsius == 0 ? "" : _airfieldInfo.TemperatureDegreesCelsius.ToString();
            _txtTowerFrequency.Text = _airfieldInfo.TowerFrequency == decimal.Zero ? "" : _airfieldInfo.TowerFrequency.ToString(".000");
            _txtVisibility.Text = _airfieldInfo.VisibilityMetres == 0 ? "" : _airfieldInfo.VisibilityMetres.ToString();
            _txtWindVelocity.Text = _airfieldInfo.WindVelocity.ToString();
        }


        /// <summary>
        /// Copies the box contents back into the record, parsing with the current culture.
        /// </summary>
        internal void Save()
        {
            int backingInt;
            // An empty or non-numeric box fails TryParse, so the record keeps its previous runway.
            if (int.TryParse(_txtActiveRunway.Text, out backingInt))
            {
                _airfieldInfo.RunwayNumber = backingInt;
            }
            _airfieldInfo.IcaoCode = _txtAirfieldIcaoCode.Text;
            decimal backingDecimal;
            if (decimal.TryParse(_txtApproachFrequency.Text, out backingDecimal))
            {
                _airfieldInfo.ApproachFrequency = backingDecimal;
            }
            if (decimal.TryParse(_txtAtisFrequency.Text, out backingDecimal))
            {
                _airfieldInfo.AtisFrequency = backingDecimal;
            }
            if (!String.IsNullOrEmpty(_txtAtisInfoLetter.Text))
            {
                // Only the first character is stored, e.g. "Bravo" is saved as 'B'; an empty box
                // leaves the letter unchanged.
                _airfieldInfo.AtisInfo = _txtAtisInfoLetter.Text[0];
            }
            if (int.TryParse(_txtCloudBase.Text, out backingInt))
            {
                _airfieldInfo.CloudBaseFeet = backingInt;
            }
            if (int.TryParse(_txtDewPoint.Text, out backingInt))
            {
                _airfieldInfo.DewPointDegreeesCelsius = backingInt;
            }
            if (decimal.TryParse(_txtGroundFrequency.Text, out backingDecimal))
            {
                _airfieldInfo.GroundFrequency = backingDecimal;
            }
            if (int.TryParse(_txtQfe.Text, out backingInt))
            {
                _airfieldInfo.Qfe = backingInt;
            }
            if (int.TryParse(_txtQnh.Text, out backingInt))
            {
                _airfieldInfo.Qnh = backingInt;
            }
            if (int.TryParse(_txtTemperature.Text, out backingInt))
            {
                _airfieldInfo.TemperatureDegreesCelsius = backingInt;
            }
            if (decimal.TryParse(_txtTowerFrequency.Text, out backingDecimal))
            {
                _airfieldInfo.TowerFrequency = backingDecimal;
            }
            if (int.TryParse(_txtVisibility.Text, out backingInt))
            {
                _airfieldInfo.VisibilityMetres = backingInt;
            }
            // Unlike the other fields, wind is written on every save, using whatever direction and
            // speed FromString returns for the box text.
            var windVelocity = Domain.WindVelocity.FromString(_txtWindVelocity.Text);
            _airfieldInfo.WindDirectionDegrees = windVelocity.Direction;
            _airfieldInfo.WindSpeedKnots = windVelocity.Speed;
        }


        private void _btnDelete_Click(object sender, EventArgs e)
        {
            // The parent decides how to remove and dispose this row.
            _parentRoutePlanner.RemoveAifieldInfo(this);
        }

        private void _btnAddBelow_Click(object sender, EventArgs e)
        {
            // Hands this row to the parent together with a fresh, empty record for the new row.
            _parentRoutePlanner.AddAirfieldInfo(this, new RoutePlanning.RoutePlanAirfieldInformation());
        }


        public RoutePlanning.RoutePlanAirfieldInformation AirfieldInfo
        {
            get { return _airfieldInfo; }
        }

        /// <summary>
        /// The designer starts the delete button disabled, so the parent must enable it for rows
        /// that may be removed.
        /// </summary>
        public bool EnableDeletion
        {
            get { return _btnDelete.Enabled; }
            set { _btnDelete.Enabled = value; }
        }


        /// <summary>
        /// Write-only; true selects the parent's RowBackgroundEndB colour and false selects
        /// RowBackgroundEndA, for striping alternate rows.
        /// </summary>
        public bool AlternateBackgroundColour
        {
            set
            {
                if (value == true)
                    _gradientPanel.BackColor = _parentRoutePlanner.RowBackgroundEndB;
                else
                    _gradientPanel.BackColor = _parentRoutePlanner.RowBackgroundEndA;
            }
        }

        public string ToHtml(Garvelin.Desktop.Controls.Html.HtmlConvertor convertor)
        {
            StringBuilder sb = new StringBuilder();
            // The height comes from the live control, e.g. a 30-pixel row gives "height:30px".
            sb.AppendFormat("<div class=\"RoutePlannerAirfieldInfoControl\" style=\"height:{0}px; width:100%\">" + Environment.NewLine, this.Height);
            // Every control on the panel, including both buttons, is passed to the convertor.
            convertor.GenerateForControls(sb, _gradientPanel.Controls);
            sb.AppendLine("</div>");
            return (sb.ToString());
        }
    }
}
