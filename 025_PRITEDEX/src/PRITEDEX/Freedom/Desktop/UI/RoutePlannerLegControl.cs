/*
 * Builds one row of the route planner and binds it to a single RoutePlanLeg. InitializeComponent
 * lays out the panel's boxes, labels and buttons. Populate copies the leg into them, and Save
 * copies the editable ones back. Leaving an entry box calls the parent planner's UpdateLegStats.
 * The parent also sets the row's number and background, handles the add and delete buttons, and
 * receives the panel's controls as one div from ToHtml when printing.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Garvelin.Components.Common;
using Garvelin.Desktop.Controls;
using Garvelin.Desktop.Controls.Html;
using PRITEDEX.Freedom.RoutePlanning;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// One leg of the route planner, in the columns of its titles panel: from and to, safe and
    /// planned altitude, true track, wind, variation, drift and magnetic heading, ground speed,
    /// distance, time, ETA and ATA, FIS and its frequency, VOR and squawk. What the pilot types
    /// goes into the leg when the planner works the legs out again (on leaving a box); the worked
    /// out columns are read-only. Only the first leg's ETA (the start time) can be typed; the
    /// planner fills in the later legs'.
    /// </summary>
    public class RoutePlannerLegControl : UserControl, IHtmlConvertible
    {
        /// <summary>
        /// Used both to show and to parse the ETA, with the invariant culture, so only hours and
        /// minutes reach the box and the seconds are dropped.
        /// </summary>
        private const string TIME_FORMAT = "HH:mm";

        private readonly RoutePlannerControl _parentRoutePlanner;
        private readonly RoutePlanLeg _leg;
        private int _legIndex;

        public RoutePlannerLegControl(RoutePlannerControl parentRoutePlanner, RoutePlanLeg leg)
        {
            _parentRoutePlanner = parentRoutePlanner;
            _leg = leg;
            InitializeComponent();
            SetupUnits();

            // This must follow InitializeComponent, which fills the panel. Each control deriving
            // from TextBoxBase or UserControl gets a Leave handler, so moving out of it makes the
            // planner work the legs out again.
            foreach (Control control in _panel.Controls)
            {
                if (control is TextBoxBase || control is UserControl)
                {
                    control.Leave += (sender, e) => _parentRoutePlanner.UpdateLegStats();
                }
            }
        }

        public RoutePlanLeg Leg
        {
            get { return _leg; }
        }

        /// <summary>
        /// The leg's number, counted from one.
        /// </summary>
        public int LegIndex
        {
            get { return _legIndex; }
            set
            {
                _legIndex = value;
                _lblLegIndex.Text = value.ToString();
                // Rows numbered 1 or lower keep the ETA editable; every later row's ETA is
                // read-only because the planner sets it.
                _txtEta.ReadOnly = value > 1;
            }
        }

        /// <summary>
        /// True picks the planner's RowBackgroundEndB, false its RowBackgroundEndA.
        /// </summary>
        public bool AlternateBackgroundColour
        {
            set { _panel.BackColor = value ? _parentRoutePlanner.RowBackgroundEndB : _parentRoutePlanner.RowBackgroundEndA; }
        }

        /// <summary>
        /// The time the leg starts, shown as its ETA.
        /// </summary>
        public DateTime EteTime
        {
            get
            {
                // The typed time of day replaces the one on the leg's date. With the leg at 09:30
                // and "14:05" typed, the result is that day at 14:05. Text that does not parse as
                // HH:mm returns the leg's ETA unchanged.
                DateTime time;
                if (DateTime.TryParseExact(_txtEta.Text, TIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                {
                    return _leg.Eta.Date + time.TimeOfDay;
                }
                return _leg.Eta;
            }
            set
            {
                // The leg gets the full value but the box shows only HH:mm. After setting
                // 14:05:30, the getter returns 14:05 on the same date.
                _leg.Eta = value;
                _txtEta.Text = value.ToString(TIME_FORMAT, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The leg's time as last worked out.
        /// </summary>
        public double TimeSeconds
        {
            // This reads the leg, not the boxes, so it changes only after the planner works the
            // leg out again.
            get { return _leg.TimeSeconds; }
        }

        public Bearing MagneticVariation
        {
            get { return _txtMagneticVariation.Value; }
            set
            {
                // Unlike the other fields, this writes to the leg at once rather than waiting for
                // Save.
                _txtMagneticVariation.Value = value;
                _leg.MagneticVariation = value;
            }
        }

        public void SetupUnits()
        {
            // Reads the current unit settings; the boxes must already exist, so this runs after
            // InitializeComponent.
            _txtSafeAltitude.Units = UnitSettings.Current.AltitudeUnit;
            _txtPlannedAltitude.Units = UnitSettings.Current.AltitudeUnit;
            _txtGroundSpeed.Units = UnitSettings.Current.AirspeedUnit;
            _txtDistance.Units = UnitSettings.Current.DistanceUnit;
        }

        /// <summary>
        /// Shows the leg.
        /// </summary>
        public void Populate()
        {
            _txtFrom.Text = _leg.From;
            _txtTo.Text = _leg.To;
            _txtSafeAltitude.Value = _leg.SafeAltitude;
            _txtPlannedAltitude.Value = _leg.PlannedAltitude;
            _txtTrueTrack.Value = _leg.TrueTrack;
            _txtWindVelocity.WindVelocity = _leg.WindVelocity;
            _txtMagneticVariation.Value = _leg.MagneticVariation;
            float drift = _leg.Drift.Degrees;
            // Drift above 180 degrees is shown as a negative number: 350 shows "-10" and 10 shows
            // "10".
            _lblDrift.Text = (drift > 180 ? drift - 360 : drift).ToString("0");
            _txtMagneticHeading.Value = _leg.MagneticHeading;
            _txtGroundSpeed.Value = _leg.GroundSpeed;
            _txtDistance.Value = _leg.Distance;
            // Rounded to whole minutes; a 100-second leg shows "2".
            _lblTime.Text = _leg.Time.TotalMinutes.ToString("0");
            _txtEta.Text = _leg.Eta.ToString(TIME_FORMAT, CultureInfo.InvariantCulture);
            _txtAta.Text = _leg.Ata;
            _txtFisName.Text = _leg.FisName;
            _txtFisFrequency.Text = _leg.FisFrequency;
            _txtVorFrequency.Text = _leg.VorFrequency;
            _txtSquawk.Text = _leg.Squawk;
        }

        /// <summary>
        /// Copies what is typed into the leg; the leg is flown at the planner's airspeed.
        /// </summary>
        public void Save()
        {
            // Drift, magnetic heading, ground speed and time are not written back, since they are
            // the worked-out columns.
            _leg.From = _txtFrom.Text;
            _leg.To = _txtTo.Text;
            _leg.SafeAltitude = _txtSafeAltitude.Value;
            _leg.PlannedAltitude = _txtPlannedAltitude.Value;
            _leg.TrueTrack = _txtTrueTrack.Value;
            _leg.WindVelocity = _txtWindVelocity.WindVelocity;
            _leg.MagneticVariation = _txtMagneticVariation.Value;
            // The airspeed comes from the planner, not from this row.
            _leg.Airspeed = _parentRoutePlanner.Airspeed;
            _leg.Distance = _txtDistance.Value;
            // This goes through EteTime so a typed time keeps the leg's date; on read-only rows it
            // writes back the shown value without seconds.
            _leg.Eta = EteTime;
            _leg.Ata = _txtAta.Text;
            _leg.FisName = _txtFisName.Text;
            _leg.FisFrequency = _txtFisFrequency.Text;
            _leg.VorFrequency = _txtVorFrequency.Text;
            _leg.Squawk = _txtSquawk.Text;
        }

        private void _btnAddBelow_Click(object sender, EventArgs e)
        {
            _parentRoutePlanner.AddLeg(LegIndex);
        }

        private void _btnDelete_Click(object sender, EventArgs e)
        {
            _parentRoutePlanner.RemoveLeg(this);
        }

        public string ToHtml(HtmlConvertor convertor)
        {
            StringBuilder sb = new StringBuilder();
            // The row's pixel height fixes the div's height in the printout, and the convertor
            // renders each panel control inside it.
            sb.AppendFormat("<div class=\"RoutePlannerLegControl\" style=\"height:{0}px; width:100%\">" + Environment.NewLine, Height);
            convertor.GenerateForControls(sb, _panel.Controls);
            sb.AppendLine("</div>");
            return sb.ToString();
        }

        #region FormerDesignerCode

        private GarvelinPanel _panel;
        private GarvelinLabel _lblLegIndex;
        private GarvelinTextBox _txtFrom;
        private GarvelinTextBox _txtTo;
        private DistanceEntryControl _txtSafeAltitude;
        private DistanceEntryControl _txtPlannedAltitude;
        private BearingEntryControl _txtTrueTrack;
        private WindVelocityTextBox _txtWindVelocity;
        private BearingEntryControl _txtMagneticVariation;
        private GarvelinLabel _lblDrift;
        private BearingEntryControl _txtMagneticHeading;
        private SpeedEntryControl _txtGroundSpeed;
        private DistanceEntryControl _txtDistance;
        private GarvelinLabel _lblTime;
        private GarvelinTextBox _txtEta;
        private GarvelinTextBox _txtAta;
        private GarvelinTextBox _txtFisName;
        private GarvelinTextBox _txtFisFrequency;
        private GarvelinTextBox _txtVorFrequency;
        private GarvelinTextBox _txtSquawk;
        private GarvelinButton _btnAddBelow;
        private GarvelinButton _btnDelete;

        /// <summary>
        /// Within the 52-pixel row, paired fields sit at y 2 and y 27 and single fields are centred
        /// at y 14. The columns follow the order of the planner's titles.
        /// </summary>
        private void InitializeComponent()
        {
            _panel = new GarvelinPanel();
            _lblLegIndex = NewLabel("_lblLegIndex", 3, 14, 23, 23);
            _txtFrom = NewTextBox("_txtFrom", 29, 2, 114);
            _txtTo = NewTextBox("_txtTo", 29, 27, 114);
            _txtSafeAltitude = NewEntry(new DistanceEntryControl(), "_txtSafeAltitude", 146, 2, 64);
            _txtPlannedAltitude = NewEntry(new DistanceEntryControl(), "_txtPlannedAltitude", 146, 27, 64);
            _txtTrueTrack = NewEntry(new BearingEntryControl(), "_txtTrueTrack", 213, 14, 44);
            _txtWindVelocity = new WindVelocityTextBox { Name = "_txtWindVelocity", Location = new Point(260, 14), Size = new Size(60, 20) };
            _txtMagneticVariation = NewEntry(new BearingEntryControl(), "_txtMagneticVariation", 323, 14, 44);
            _lblDrift = NewLabel("_lblDrift", 370, 2, 60, 20);
            _txtMagneticHeading = NewEntry(new BearingEntryControl(), "_txtMagneticHeading", 370, 27, 60);
            _txtGroundSpeed = NewEntry(new SpeedEntryControl(), "_txtGroundSpeed", 433, 14, 44);
            _txtDistance = NewEntry(new DistanceEntryControl(), "_txtDistance", 480, 14, 44);
            _lblTime = NewLabel("_lblTime", 527, 14, 44, 20);
            _txtEta = NewTextBox("_txtEta", 574, 2, 60);
            _txtAta = NewTextBox("_txtAta", 574, 27, 60);
            _txtFisName = NewTextBox("_txtFisName", 637, 2, 88);
            _txtFisFrequency = NewTextBox("_txtFisFrequency", 637, 27, 88);
            _txtVorFrequency = NewTextBox("_txtVorFrequency", 728, 2, 88);
            _txtSquawk = NewTextBox("_txtSquawk", 728, 27, 88);
            _btnAddBelow = new GarvelinButton { Name = "_btnAddBelow", Location = new Point(820, 1), Size = new Size(24, 24), Text = "+", SuppressAutomaticVocab = true };
            _btnDelete = new GarvelinButton { Name = "_btnDelete", Location = new Point(820, 26), Size = new Size(24, 24), Text = "-", SuppressAutomaticVocab = true };
            _panel.SuspendLayout();
            SuspendLayout();
            //
            // the worked out columns
            //
            _txtMagneticHeading.ReadOnly = true;
            _txtGroundSpeed.ReadOnly = true;
            //
            // _btnAddBelow, _btnDelete
            //
            _btnAddBelow.Click += _btnAddBelow_Click;
            _btnDelete.Click += _btnDelete_Click;
            //
            // _panel
            //
            _panel.Controls.AddRange(new Control[]
            {
                _lblLegIndex, _txtFrom, _txtTo, _txtSafeAltitude, _txtPlannedAltitude, _txtTrueTrack, _txtWindVelocity,
                _txtMagneticVariation, _lblDrift, _txtMagneticHeading, _txtGroundSpeed, _txtDistance, _lblTime,
                _txtEta, _txtAta, _txtFisName, _txtFisFrequency, _txtVorFrequency, _txtSquawk, _btnAddBelow, _btnDelete
            });
            _panel.Dock = DockStyle.Fill;
            _panel.Name = "_panel";
            //
            // RoutePlannerLegControl
            //
            Controls.Add(_panel);
            Margin = new Padding(3, 1, 3, 1);
            Name = "RoutePlannerLegControl";
            Size = new Size(850, 52);
            _panel.ResumeLayout(false);
            ResumeLayout();
        }

        private static GarvelinLabel NewLabel(string name, int x, int y, int width, int height)
        {
            return new GarvelinLabel
            {
                Name = name,
                Location = new Point(x, y),
                Size = new Size(width, height),
                BackColor = Color.Transparent,
                SuppressAutomaticVocab = true,
                TextAlign = ContentAlignment.MiddleCenter
            };
        }

        private static GarvelinTextBox NewTextBox(string name, int x, int y, int width)
        {
            return new GarvelinTextBox { Name = name, Location = new Point(x, y), Size = new Size(width, 20) };
        }

        /// <summary>
        /// Returns the concrete type so each typed field can be assigned directly; every entry is
        /// 20 pixels high.
        /// </summary>
        private static T NewEntry<T>(T entry, string name, int x, int y, int width) where T : UserControl
        {
            entry.Name = name;
            entry.Location = new Point(x, y);
            entry.Size = new Size(width, 20);
            return entry;
        }

        #endregion
    }
}
