/*
 * Shows one airfield's details in a dialog: name, code, elevation, frequencies, runways, sunrise
 * and sunset, METAR and a decoded TAF, plus a column of approach plate thumbnails. The constructor
 * builds the controls and the thumbnail buttons, but the labels are filled only once the window is
 * shown, when UpdateViewFrom copies the Airfield's data into the property setters. Weather then
 * arrives on other threads and is marshalled back with Invoke. Clicking a thumbnail hands the
 * plate to the MapTab and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using PRITEDEX.Freedom.DataAccess.Runways;
using Garvelin.Desktop.Controls;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.UI.Drawing;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Vector.Domain;
using Garvelin.Windows.UI.Airfields;
using Garvelin.Weather;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// Holds one Airfield for its whole life; the same object feeds the labels, the runway lookup,
    /// the weather requests and the plate list.
    /// </summary>
    public class AirfieldInfoWindow : GarvelinTitledForm
    {
        #region Fields

        private System.ComponentModel.IContainer components;
        private ToolTip toolTipPMI;
        private GarvelinButton _btnOK;
        private GarvelinLabel _lblNearCity;
        private Panel panel2;
        private GarvelinLabel _lblPMI;
        private GarvelinLabel _lblAlt;
        private Panel panel1;
        private GarvelinLabel _lblAirportName;
        private GarvelinLabel _lblCode;
        private SplitContainer _splitContainer;
        private ListView _frequenciesListView;
        private ColumnHeader _frequencyColumnHeader;
        private GarvelinLabel _lblRunwaysTitle;
        private TextBox _txtRunways;
        /// <summary>
        /// Shared with the caller, so the AirfieldID setter changes the caller's Airfield too.
        /// </summary>
        private readonly Airfield _airfield;
        /// <summary>
        /// Read and written only through ChartFiles; nothing else in this class uses it.
        /// </summary>
        private string[] _airfieldChartFiles;
        private Panel panel3;
        private GarvelinLabel _lblSunriseSunset;
        private FlowLayoutPanel _approachPlatesFlowLayoutPanel;
        private readonly VocabularyService _vocab;
        private readonly MapTab _mapTab;
        private AirfieldWeatherControl _airfieldWeatherControl;
        /// <summary>
        /// Feet per metre, so 100 m shows as 328 ft.
        /// </summary>
        private const double M_IN_FT = 3.2808399; // using meters to feet

        private System.Windows.Forms.TextBox txtTaf;
        private System.Windows.Forms.Label label1;
        #endregion

        #region Constructors
        /// <summary>
        /// Plates are added here, after InitializeComponent, because the flow panel must already
        /// exist; the text fields stay at their placeholders until OnShown.
        /// </summary>
        public AirfieldInfoWindow(Airfield airfield, MapTab mapTab)
        {
            InitializeComponent();
            _vocab = VocabularyService.Instance;
            _airfield = airfield;
            _mapTab = mapTab;
            PopulateApproachPlates();
        }

        /// <summary>
        /// Fills the view before starting the weather requests, so the static details never wait on
        /// the network.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Initialize();
            LoadWeather();
        }

        /// <summary>
        /// Starts two independent requests: METAR through a callback and TAF on a thread-pool task.
        /// Each result is pushed to the UI thread with Invoke, and the two may finish in either
        /// order.
        /// </summary>
        private void LoadWeather()
        {
            WeatherDataManager.GetMetarAsync(_airfield.Code, metar =>
            {
                // The callback may fire after the window closed, when Invoke has no handle to post
                // to.
                if (IsDisposed || !IsHandleCreated) return;
                try
                {
                    this.Invoke(new Action(() =>
                    {
                        _airfieldWeatherControl.AirfieldName = ((Waypoint)_airfield).Name;
                        _airfieldWeatherControl.Metar = metar;
                    }));
                }
                catch (InvalidOperationException)
                {
                    // The window may have closed while the reply was pending.
                    if (!IsDisposed && IsHandleCreated) throw;
                }
            });

            // GetTaf is called directly on a pool thread so the UI thread never blocks on it.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                var taf = WeatherDataManager.GetTaf(_airfield.Code);
                if (!String.IsNullOrEmpty(taf))
                {
                    // Drops the first line and keeps everything after the first newline as group
                    // 2; a reply of "header\nTAF ..." decodes only "TAF ...". A reply with no
                    // newline does not match and shows nothing.
                    var m = System.Text.RegularExpressions.Regex.Match(taf, @"(\A.+)\n([\s\S]*)\Z");
                    if (m.Success)
                    {
                        string rawTafString = m.Groups[2].Value;
                        try
                        {
                            var fc = Garvelin.Weather.Taf.TafDecoder.Decode(rawTafString);
                            this.Invoke(new Action(() =>
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine(ForecastToString(fc));
                                sb.AppendLine("Raw TAF");
                                sb.AppendLine(rawTafString);

                                txtTaf.Text = sb.ToString();
                            }));
                        }
                        catch (Exception ex)
                        {
                            // A decode failure is only logged, leaving the TAF box empty.
                            Logging.Instance.LogError("Decode TAF:", ex.Message);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Writes a header line and then each section in order. Any exception is caught and printed
        /// to the console, so the caller still gets whatever text was built before the failure.
        /// </summary>
        private static string ForecastToString(Garvelin.Weather.Taf.Forecast forecast)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                sb.AppendFormat("TAF for {0} issued {1} {2}{3}\r\n", forecast.IcaoCode, forecast.Issued.ToShortDateString(), forecast.Issued.ToString("HH:mm"), (forecast.IssuedZuluTime ? "UTC" : ""));

                foreach (var section in forecast.Sections)
                {
                    sb.Append(ForecastSectionToString(section));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Formats one section as labelled lines. forecastString carries the text already written
        /// for the parent section, and a section with a ProbabilitySection recurses once with
        /// isProbabilitySection set.
        /// </summary>
        private static string ForecastSectionToString(Garvelin.Weather.Taf.ForecastSection section, bool isProbabilitySection = false, string forecastString = "")
        {
            StringBuilder sb = new StringBuilder();

            // The opening section gets a two-space indent; every later section starts on a new
            // line with its type, e.g. "Probability: (30%) of ".
            if (section.SectionType != Garvelin.Weather.Taf.ForecastSectionType.Initial)
            {
                if (section.SectionType == Garvelin.Weather.Taf.ForecastSectionType.Probable)
                {
                    sb.Append("\r\nProbability: " + "(" + section.ProbabilityPercentage.ToString() + "%) of ");
                }
                else if (section.SectionType == Garvelin.Weather.Taf.ForecastSectionType.Temporary)
                {
                    // When this Temporary section is the nested part of a probability section, the
                    // parent text ends with "%) of ", so the type continues that line and reads
                    // "... (30%) of Temporary".
                    if (forecastString.EndsWith("%) of "))
                    {
                        //On probability section, so don't start a new line
                        sb.Append(section.SectionType.ToString() + "\r\n");
                    }
                    else
                    {
                        sb.Append("\r\n" + section.SectionType.ToString() + "\r\n");
                    }
                }
                else
                {
                    sb.Append("\r\n" + section.SectionType.ToString() + " ");
                }
            }
            else
            {
                sb.Append("  ");
            }

            if (!isProbabilitySection)
            {
                // A default DateTime has zero ticks, which means the section has no validity
                // period and the "between" line is skipped.
                if (section.ValidFrom.Ticks > 0)
                {
                    sb.AppendFormat("\r\nbetween {0} {1} and {2} {3}\r\n", section.ValidFrom.ToShortDateString(), section.ValidFrom.ToString("HH:mm"), section.ValidTo.ToShortDateString(), section.ValidTo.ToString("HH:mm"));
                }
            }

            if (section.WindInformation != null)
            {
                // Direction is argument 1 and speed argument 0, so speed 12 and direction 270
                // print "Wind 270° at 12 knots".
                sb.AppendFormat("\r\nWind {1}° at {0} knots", section.WindInformation.Speed, section.WindInformation.Direction);
                if (section.WindInformation.IsGusting)
                {
                    sb.AppendFormat(" gusting {0}", section.WindInformation.GustSpeed);
                }
                sb.AppendLine();
            }

            // Values from 1 to 9998 print in metres, exactly 9999 prints the "greater than 10
            // kilometres" text, and 0 or anything outside that range prints no visibility.
            if (section.VisibilityMetres < 9999 && section.VisibilityMetres > 0)
            {
                sb.AppendFormat("\r\nVisibility {0} metres", section.VisibilityMetres);
                sb.AppendLine();
            }
            else if (section.VisibilityMetres == 9999)
            {
                sb.AppendFormat("Visibility greater than 10 kilometres");
                sb.AppendLine();
            }

            if (section.CloudCoverageLevels.Count > 0)
            {
                sb.Append("\r\nClouds ");
                int x = 0;
                foreach (var cc in section.CloudCoverageLevels)
                {
                    // The counter puts a comma before every entry except the first, e.g. "FEW at
                    // 2000 feet, BKN at 4000 feet".
                    if (x++ > 0) sb.Append(", ");
                    sb.AppendFormat("{0} at {1} feet", cc.Type, cc.AltitudeFeet);
                }
                sb.AppendLine();
            }

            if (section.PresentWeather.Count > 0)
            {
                sb.AppendFormat("\r\nWeather {0} ", section.PresentWeatherSeverity);
                for (int i = 0; i < section.PresentWeather.Count; i++)
                {
                    if (i > 0) sb.Append(", ");
                    sb.Append(section.PresentWeather[i]);
                }
                sb.AppendLine();
            }

            // A nested probability section prints its validity period after the weather details
            // instead of before them.
            if (isProbabilitySection)
            {
                if (section.ValidFrom.Ticks > 0)
                {
                    sb.AppendFormat("\r\nbetween {0} {1} and {2} {3}\r\n", section.ValidFrom.ToShortDateString(), section.ValidFrom.ToString("HH:mm"), section.ValidTo.ToShortDateString(), section.ValidTo.ToString("HH:mm"));
                }
            }

            if (section.ProbabilitySection != null)
            {
                // Passes the text built so far for the Temporary check above, and widens every
                // two-space run in the nested text to four spaces.
                sb.Append(ForecastSectionToString(section.ProbabilitySection, true, sb.ToString()).Replace("  ", "    "));
                sb.AppendLine();
            }

            return sb.ToString();
        }

        /// <summary>
        /// One 166x127 button per plate from ApproachPlateService. A stored thumbnail is preferred;
        /// without one, the full plate bitmap is scaled down to that size.
        /// </summary>
        private void PopulateApproachPlates()
        {
            foreach (var plate in ApproachPlateService.GetApproachPlates(_airfield))
            {
                NativeBitmap thumbnail = ApproachPlateService.GetApproachPlateThumbnailImage(plate);

                Image thumbnailImage;
                if (thumbnail == null)
                {
                    thumbnailImage = ApproachPlateService.GetApproachPlateBitmap(plate).ToManagedBitmap().GetThumbnailImage(166, 127, () => false, IntPtr.Zero);
                }
                else
                {
                    thumbnailImage = thumbnail.ToManagedBitmap();
                }

                Button thumbnailButton = new Button
                {
                    Image = thumbnailImage,
                    Size = new Size(166, 127),
                    Tag = plate
                };

                thumbnailButton.Click += approachPlateButton_Click;

                _approachPlatesFlowLayoutPanel.Controls.Add(thumbnailButton);
            }
        }
        /// <summary>
        /// Any click closes the window. The plate is shown on the map tab only when the sender is a
        /// Button.
        /// </summary>
        private void approachPlateButton_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                var plate = (ApproachPlateInfoToFile)button.Tag;
                _mapTab.ShowApproachPlate(plate);
            }

            Close();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Narrowed to float, so the Location values lose precision beyond float range.
        /// </summary>
        public float Latitude
        {
            get { return (float)_airfield.Location.Latitude; }
        }

        public float Longitude
        {
            get { return (float)_airfield.Location.Longitude; }
        }

        public string[] ChartFiles
        {
            get { return _airfieldChartFiles; }
            set { _airfieldChartFiles = value; }
        }

        public int AirfieldID
        {
            get
            {
                return _airfield.Id;
            }
            set
            {
                _airfield.Id = value;
            }
        }

        public string AirportCode
        {
            set { _lblCode.Text = value; }
        }

        public string AirportName
        {
            set { _lblAirportName.Text = value; }
        }

        public string NearCity
        {
            set { _lblNearCity.Text = value; }
        }

        /// <summary>
        /// The tooltip comes from the vocabulary key "PMI_" plus the value, e.g. "PMI_3" for PMI 3.
        /// </summary>
        public string PMI
        {
            set
            {
                string tooltip = _vocab.GetText("PMI_" + value);
                toolTipPMI.SetToolTip(_lblPMI, tooltip);
                _lblPMI.Text = value;
            }
        }
        /// <summary>
        /// Appends to the label rather than replacing it, so the result follows the existing
        /// "Elevation:" text; each further set appends again.
        /// </summary>
        public string Altitude
        {
            set { _lblAlt.Text += value; }
        }

        public string SunriseSunsetInformation
        {
            set { _lblSunriseSunset.Text = value; }
        }

        public void AddFreq(string text)
        {
            _frequenciesListView.Items.Add(text);
        }

        public string Runways
        {
            get { return _txtRunways.Text; }
            set { _txtRunways.Text = value; }
        }

        private void _btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        public void ClearFreqs()
        {
            _frequenciesListView.Items.Clear();
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Called from OnShown; calling it again re-reads the same Airfield.
        /// </summary>
        public void Initialize()
        {
            UpdateViewFrom(_airfield);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// A null airfield leaves every control at its placeholder text.
        /// </summary>
        private void UpdateViewFrom(Airfield airfield)
        {
            if (airfield == null)
            {
                return;
            }

            // A code that is empty or ends in "ZZ" is left out of the window title, which then
            // shows only the name; otherwise it reads "CODE - Name".
            if (String.IsNullOrEmpty(airfield.Code) || airfield.Code.EndsWith("ZZ"))
            {
                Text = airfield.Name;
            }
            else
            {
                Text = string.Format("{0} - {1}", airfield.Code, airfield.Name);
            }
            AirportCode = airfield.Code;
            AirportName = airfield.Name;
            NearCity = airfield.NearCity;
            // With 100 m elevation the label ends in "100 m (328 ft)"; both figures are rounded to
            // whole numbers.
            Altitude = string.Format("{0:F0} m ({1:F0} ft)", airfield.Location.AltitudeMetres,
                airfield.Location.AltitudeMetres * M_IN_FT);
            PMI = airfield.PMI.ToString();

            SetFrequencies(airfield.Frequencies);

            // The runway lookup uses the field _airfield and its Id as a string, not the airfield
            // parameter.
            var runways = RunwayReader.Default.GetAirfieldRunways(_airfield.Id.ToString());
            SetRunways(runways);

            // Uses today's local date, so the times shown depend on when the window opens.
            var sunInfo = SunriseSunsetCalculator.Instance.CalculateTimes(airfield.Location.Latitude, airfield.Location.Longitude,DateTime.Now);
            SunriseSunsetInformation = string.Format("{0}/{1}: {2}/{3}", VocabularyService.Instance.GetText("Sunrise"), VocabularyService.Instance.GetText("Sunset"), sunInfo.RiseTime.ToShortTimeString(), sunInfo.SetTime.ToShortTimeString());
        }

        /// <summary>
        /// Clears the text first. The first runway line has no prefix, and each later one is
        /// prefixed by Environment.NewLine through argument 4, so there is no trailing newline.
        /// </summary>
        private void SetRunways(List<VectorWrapper<RunwayDefinition>> runways)
        {
            Runways = "";
            if (runways.Count > 0)
            {
                Runways = string.Format("{0}/{1} {2} {3}", runways[0].WrappedEntity.EndA,
                    runways[0].WrappedEntity.EndB, runways[0].WrappedEntity.Dimension, runways[0].WrappedEntity.Surface);

                for (int i = 1; i < runways.Count; i++)
                {
                    Runways = Runways + string.Format("{4}{0}/{1} {2} {3}", runways[i].WrappedEntity.EndA,
                        runways[i].WrappedEntity.EndB, runways[i].WrappedEntity.Dimension, runways[i].WrappedEntity.Surface, Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Replaces the list contents; each entry reads "Type: value" with three decimals, e.g.
        /// 118.1 becomes "118.100".
        /// </summary>
        private void SetFrequencies(FrequencyCollection frequencies)
        {
            ClearFreqs();

            for(int i = 0; i < frequencies.Count; i++)
            {
                AddFreq(string.Format("{0}: {1:F3}", frequencies[i].Type, frequencies[i].Value));
            }
        }

        private string AddFrequency(string freq, double value)
        {
            if (freq == string.Empty)
            {
                return string.Format("{0:F3}", value);
            }

            return string.Format("{0}{1:F3}", Environment.NewLine, value);
        }

        /// <summary>
        /// components owns the PMI tooltip, so disposing it here releases the tooltip with the
        /// form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// The split panel's left side holds the details, the TAF box and the weather control, and
        /// its right side holds the plate thumbnails. The Close button is both AcceptButton and
        /// CancelButton, so Enter and Esc both close the window.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTipPMI = new System.Windows.Forms.ToolTip(this.components);
            this._btnOK = new Garvelin.Desktop.Controls.GarvelinButton();
            this._lblNearCity = new Garvelin.Desktop.Controls.GarvelinLabel();
            this.panel2 = new System.Windows.Forms.Panel();
            this._lblPMI = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblAlt = new Garvelin.Desktop.Controls.GarvelinLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this._lblAirportName = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblCode = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._splitContainer = new System.Windows.Forms.SplitContainer();
            this._lblSunriseSunset = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtRunways = new System.Windows.Forms.TextBox();
            this._frequenciesListView = new System.Windows.Forms.ListView();
            this._frequencyColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._lblRunwaysTitle = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._approachPlatesFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.txtTaf = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this._airfieldWeatherControl = new Garvelin.Windows.UI.Airfields.AirfieldWeatherControl();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer)).BeginInit();
            this._splitContainer.Panel1.SuspendLayout();
            this._splitContainer.Panel2.SuspendLayout();
            this._splitContainer.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolTipPMI
            // 
            this.toolTipPMI.AutoPopDelay = 5000;
            this.toolTipPMI.BackColor = System.Drawing.Color.WhiteSmoke;
            this.toolTipPMI.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.toolTipPMI.InitialDelay = 100;
            this.toolTipPMI.ReshowDelay = 100;
            // 
            // _btnOK
            // 
            this._btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._btnOK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._btnOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnOK.ForeColor = System.Drawing.SystemColors.WindowText;
            this._btnOK.Location = new System.Drawing.Point(742, 9);
            this._btnOK.Name = "_btnOK";
            this._btnOK.Size = new System.Drawing.Size(99, 24);
            this._btnOK.TabIndex = 14;
            this._btnOK.Text = "Close";
            this._btnOK.UseVisualStyleBackColor = false;
            this._btnOK.Click += new System.EventHandler(this._btnOK_Click);
            // 
            // _lblNearCity
            // 
            this._lblNearCity.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblNearCity.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblNearCity.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblNearCity.Location = new System.Drawing.Point(7, 28);
            this._lblNearCity.Name = "_lblNearCity";
            this._lblNearCity.Size = new System.Drawing.Size(294, 19);
            this._lblNearCity.TabIndex = 4;
            this._lblNearCity.Text = "Nearest City";
            // 
            // panel2
            // 
            this.panel2.AutoSize = true;
            this.panel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel2.Controls.Add(this._lblPMI);
            this.panel2.Controls.Add(this._lblAlt);
            this.panel2.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel2.Location = new System.Drawing.Point(7, 50);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(297, 19);
            this.panel2.TabIndex = 13;
            // 
            // _lblPMI
            // 
            this._lblPMI.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblPMI.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblPMI.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblPMI.Location = new System.Drawing.Point(275, 0);
            this._lblPMI.Name = "_lblPMI";
            this._lblPMI.Size = new System.Drawing.Size(19, 19);
            this._lblPMI.TabIndex = 7;
            this._lblPMI.Text = "AirfieldInfoWindow._lblPMI";
            // 
            // _lblAlt
            // 
            this._lblAlt.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblAlt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblAlt.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblAlt.Location = new System.Drawing.Point(0, 0);
            this._lblAlt.Name = "_lblAlt";
            this._lblAlt.Size = new System.Drawing.Size(266, 19);
            this._lblAlt.TabIndex = 8;
            this._lblAlt.Text = "Elevation:";
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.Controls.Add(this._lblAirportName);
            this.panel1.Controls.Add(this._lblCode);
            this.panel1.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel1.Location = new System.Drawing.Point(7, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(305, 21);
            this.panel1.TabIndex = 13;
            // 
            // _lblAirportName
            // 
            this._lblAirportName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblAirportName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblAirportName.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblAirportName.Location = new System.Drawing.Point(58, 0);
            this._lblAirportName.Name = "_lblAirportName";
            this._lblAirportName.Size = new System.Drawing.Size(244, 21);
            this._lblAirportName.TabIndex = 3;
            this._lblAirportName.Text = "AirfieldInfoWindow._lblAirportName";
            // 
            // _lblCode
            // 
            this._lblCode.AutoSize = true;
            this._lblCode.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblCode.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblCode.Location = new System.Drawing.Point(0, 0);
            this._lblCode.Name = "_lblCode";
            this._lblCode.Size = new System.Drawing.Size(139, 13);
            this._lblCode.TabIndex = 2;
            this._lblCode.Text = "AirfieldInfoWindow._lblCode";
            // 
            // _splitContainer
            // 
            this._splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._splitContainer.IsSplitterFixed = true;
            this._splitContainer.Location = new System.Drawing.Point(0, 0);
            this._splitContainer.Name = "_splitContainer";
            // 
            // _splitContainer.Panel1
            // 
            this._splitContainer.Panel1.Controls.Add(this.label1);
            this._splitContainer.Panel1.Controls.Add(this.txtTaf);
            this._splitContainer.Panel1.Controls.Add(this._airfieldWeatherControl);
            this._splitContainer.Panel1.Controls.Add(this._lblSunriseSunset);
            this._splitContainer.Panel1.Controls.Add(this._txtRunways);
            this._splitContainer.Panel1.Controls.Add(this._frequenciesListView);
            this._splitContainer.Panel1.Controls.Add(this._lblRunwaysTitle);
            this._splitContainer.Panel1.Controls.Add(this.panel1);
            this._splitContainer.Panel1.Controls.Add(this._lblNearCity);
            this._splitContainer.Panel1.Controls.Add(this.panel2);
            // 
            // _splitContainer.Panel2
            // 
            this._splitContainer.Panel2.Controls.Add(this._approachPlatesFlowLayoutPanel);
            this._splitContainer.Size = new System.Drawing.Size(853, 488);
            this._splitContainer.SplitterDistance = 637;
            this._splitContainer.TabIndex = 13;
            // 
            // _lblSunriseSunset
            // 
            this._lblSunriseSunset.AutoSize = true;
            this._lblSunriseSunset.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblSunriseSunset.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblSunriseSunset.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblSunriseSunset.Location = new System.Drawing.Point(7, 72);
            this._lblSunriseSunset.Name = "_lblSunriseSunset";
            this._lblSunriseSunset.Size = new System.Drawing.Size(182, 13);
            this._lblSunriseSunset.TabIndex = 16;
            this._lblSunriseSunset.Text = "AirfieldInfoWindow._lblSunriseSunset";
            // 
            // _txtRunways
            // 
            this._txtRunways.AcceptsReturn = true;
            this._txtRunways.Location = new System.Drawing.Point(2, 352);
            this._txtRunways.Multiline = true;
            this._txtRunways.Name = "_txtRunways";
            this._txtRunways.ReadOnly = true;
            this._txtRunways.Size = new System.Drawing.Size(313, 121);
            this._txtRunways.TabIndex = 15;
            // 
            // _frequenciesListView
            // 
            this._frequenciesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._frequencyColumnHeader});
            this._frequenciesListView.Location = new System.Drawing.Point(3, 106);
            this._frequenciesListView.Name = "_frequenciesListView";
            this._frequenciesListView.Size = new System.Drawing.Size(315, 215);
            this._frequenciesListView.TabIndex = 14;
            this._frequenciesListView.UseCompatibleStateImageBehavior = false;
            this._frequenciesListView.View = System.Windows.Forms.View.Details;
            // 
            // _frequencyColumnHeader
            // 
            this._frequencyColumnHeader.Text = "Frequency";
            this._frequencyColumnHeader.Width = 250;
            // 
            // _lblRunwaysTitle
            // 
            this._lblRunwaysTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblRunwaysTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblRunwaysTitle.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblRunwaysTitle.Location = new System.Drawing.Point(3, 336);
            this._lblRunwaysTitle.Name = "_lblRunwaysTitle";
            this._lblRunwaysTitle.Size = new System.Drawing.Size(294, 20);
            this._lblRunwaysTitle.TabIndex = 11;
            this._lblRunwaysTitle.Text = "Runways";
            // 
            // _approachPlatesFlowLayoutPanel
            // 
            this._approachPlatesFlowLayoutPanel.AutoScroll = true;
            this._approachPlatesFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._approachPlatesFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this._approachPlatesFlowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._approachPlatesFlowLayoutPanel.Name = "_approachPlatesFlowLayoutPanel";
            this._approachPlatesFlowLayoutPanel.Size = new System.Drawing.Size(208, 484);
            this._approachPlatesFlowLayoutPanel.TabIndex = 0;
            this._approachPlatesFlowLayoutPanel.WrapContents = false;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this._btnOK);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 488);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(853, 45);
            this.panel3.TabIndex = 15;
            // 
            // txtTaf
            // 
            this.txtTaf.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTaf.Location = new System.Drawing.Point(328, 127);
            this.txtTaf.Multiline = true;
            this.txtTaf.Name = "txtTaf";
            this.txtTaf.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTaf.Size = new System.Drawing.Size(299, 346);
            this.txtTaf.TabIndex = 18;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(328, 108);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(28, 13);
            this.label1.TabIndex = 19;
            this.label1.Text = "TAF";
            // 
            // _airfieldWeatherControl
            // 
            this._airfieldWeatherControl.AirfieldName = null;
            this._airfieldWeatherControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._airfieldWeatherControl.Location = new System.Drawing.Point(328, 3);
            this._airfieldWeatherControl.Name = "_airfieldWeatherControl";
            this._airfieldWeatherControl.Size = new System.Drawing.Size(299, 97);
            this._airfieldWeatherControl.TabIndex = 17;
            this._airfieldWeatherControl.Weather = null;
            // 
            // AirfieldInfoWindow
            // 
            this.AcceptButton = this._btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.CancelButton = this._btnOK;
            this.ClientSize = new System.Drawing.Size(853, 533);
            this.Controls.Add(this._splitContainer);
            this.Controls.Add(this.panel3);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.Name = "AirfieldInfoWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Airport Information";
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this._splitContainer.Panel1.ResumeLayout(false);
            this._splitContainer.Panel1.PerformLayout();
            this._splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer)).EndInit();
            this._splitContainer.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
