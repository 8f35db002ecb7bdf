/*
 * Sidebar control that turns a wind overlay on and off. Checking the box fetches the available
 * wind data archives and maps the forecast trackbar onto them. A BackgroundWorker then loads the
 * selected archive for the chosen altitude. On completion the panel shows the forecast time and
 * calls the owner-supplied ApplyFilters delegate. The altitude trackbar and text box mirror each
 * other through _selectedAltitude, which the worker thread reads. The forecast trackbar starts a
 * load only on mouse release.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
using PRITEDEX.Freedom.DataAccess.WeatherTypes;
using PRITEDEX.Freedom.Service;


using Garvelin.Common;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Settings;
using Garvelin.Desktop.Controls;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class WeatherSidebarPanel : UserControl
    {
        private GarvelinCheckBox _cbxShowWind;
        private readonly Map _map;

        /// <summary>
        /// Carries the loaded service and its archive from the worker thread to the completion
        /// handler.
        /// </summary>
        private class ThreadResult
        {
            public readonly WindService WindService;
            public readonly WeatherDataArchive ArchiveInfo;

            public ThreadResult(WindService windService, WeatherDataArchive archiveInfo)
            {
                WindService = windService;
                ArchiveInfo = archiveInfo;
            }
        }


        #region Public Interface
        public WeatherSidebarPanel()
        {
            InitializeComponent();
        }

        internal WeatherSidebarPanel(Map map, object mapRenderingPresenter)
            : this()
        {

            _map = map;

            _lblForecastCurrentValue.Text = "";
            _windSettingsPanel.Enabled = false;
           

            // Replaces the designer's maximum of 8000 with 8000 ft in the user's altitude unit. In
            // metres that is 2438.4, rounded to 2438.
            _forecastAltitudeTrackBar.Maximum = (int)Math.Round(new Distance(8000, DistanceUnit.Feet).GetValue(UnitSettings.Current.AltitudeUnit));
            // Setting the text raises TextChanged, which moves the altitude trackbar to the same
            // value.
            _txtAltitude.Text = ApplicationSettings.Current.DefaultRouteWaypointAltitude.GetValue(UnitSettings.Current.AltitudeUnit).ToString("0");

            _windDataDownloadProgress.Visible = false;

           

        }

    

        #endregion

        #region Private Working

        /// <summary>
        /// Indexed by the forecast trackbar's position. It stays null until Populate succeeds.
        /// </summary>
        private IList<WeatherDataArchive> _weatherDataArchiveInfos;
        /// <summary>
        /// Volatile because the BackgroundWorker thread reads it while the UI thread writes it.
        /// </summary>
        private volatile int _selectedAltitude;

        /// <summary>
        /// Returns false only for a WebException, after resetting the progress spinner and the
        /// check box. Other exceptions propagate to the caller.
        /// </summary>
        private bool Populate()
        {
            try
            {
                _weatherDataArchiveInfos = WindService.GetAvailableWindData(true);

                _selectedAltitude = (int)Math.Round(ApplicationSettings.Current.DefaultRouteWaypointAltitude.GetValue(UnitSettings.Current.AltitudeUnit));

                if (_weatherDataArchiveInfos.Count > 0)
                {
                    // Each archive's ToString is parsed as an integer hour. The first and last
                    // entries are taken as the earliest and latest.
                    int earliestTime = int.Parse(_weatherDataArchiveInfos[0].ToString());

                    int latestTime = int.Parse(_weatherDataArchiveInfos[_weatherDataArchiveInfos.Count - 1].ToString());

                    _forecastTrackBar.Minimum = 0;
                    _forecastTrackBar.Maximum = _weatherDataArchiveInfos.Count - 1;
                    // The chained assignment sets SmallChange, LargeChange and TickFrequency all
                    // to 1, so each tick is one archive.
                    _forecastTrackBar.TickFrequency = (_forecastTrackBar.SmallChange = _forecastTrackBar.LargeChange = 1);

                    // With earliest 6, latest 54 and 10 UTC now, tMin is -4 and tMax is 44, shown
                    // as "+44". A zero gets no sign.
                    int tMin = earliestTime - DateTime.UtcNow.Hour;
                    int tMax = latestTime - DateTime.UtcNow.Hour;
                    _lblForecastMin.Text = (tMin > 0 ? "+" : "") + tMin.ToString() + " " + VocabularyService.Instance.GetText("Hours");
                    _lblForecastMax.Text = (tMax > 0 ? "+" : "") + tMax.ToString() + " " + VocabularyService.Instance.GetText("Hours");
                }

                return true;
            }
            catch (WebException e)
            {
                Logging.Instance.LogError("Error downloading wind data", e);
                _windDataDownloadProgress.Visible = false;
                _cbxShowWind.Checked = false;
                GarvelinMessageBox.Show("WeatherSidebarPanel.CouldNotDownloadWindInfo");

                return false;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);


            // The label text is used as a format string, with {0} filled by the altitude unit
            // name. Once the placeholder is replaced, later visibility changes leave the text as
            // it is.
            _lblWindAltitude.Text = string.Format(_lblWindAltitude.Text,
                VocabularyService.Instance.GetEnumText(UnitSettings.Current.AltitudeUnit, true));
    
        }

        /// <summary>
        /// Runs on the worker thread and touches no controls. The argument is the archive that
        /// RunBackgroundUpdate chose. Any failure is logged and turned into a null Result.
        /// </summary>
        private void _backgroundLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var windService = WindService.FromArchiveInfo((WeatherDataArchive)e.Argument);
                windService.LoadCategoriesForAltitude(new Distance(_selectedAltitude, UnitSettings.Current.AltitudeUnit));
                e.Result = new ThreadResult(windService, (WeatherDataArchive)e.Argument);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Could not download wind data: " + e.Argument?.ToString(), ex);
                e.Result = null;
            }
        }
        /// <summary>
        /// BackgroundWorker raises this on the UI thread, so controls may be updated here. Casting
        /// a null Result is harmless, since null is checked next.
        /// </summary>
        private void _backgroundLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ThreadResult result = (ThreadResult)e.Result;

            if (e.Result != null)
            {
                var time = int.Parse(result.ArchiveInfo.ToString());
                var dateTime = DateTime.Today;
                // The time is today's local midnight plus the archive hour plus the service's UTC
                // offset, so hour 12 with offset 1 shows today at 13:00.
                dateTime = dateTime.AddHours(time + WindService.GetHoursRelativeToUtc());
                _lblForecastCurrentValue.Text = dateTime.ToString();
                ApplyFilters();
                _windDataDownloadProgress.Stop();
                _windDataDownloadProgress.Visible = false;
            }
            else
            {
                GarvelinMessageBox.Show("WeatherSidebarPanel.CouldNotLoadData");
            }
        }


        /// <summary>
        /// Text that is not a number, or lies outside the trackbar range, throws and is ignored,
        /// leaving the trackbar as it was. Setting the trackbar to its current value raises no
        /// ValueChanged, which ends the text/trackbar echo.
        /// </summary>
        private void _txtAltitude_TextChanged(object sender, EventArgs e)
        {
            try
            {
                _forecastAltitudeTrackBar.Value = int.Parse(_txtAltitude.Text);
            }
            catch (Exception)
            {
                
            }
        }

        #endregion Private Working

        private BackgroundWorker _backgroundLoader;
        private CircularProgressControl _windDataDownloadProgress;
        private TextBox _txtAltitude;
        private GarvelinLabel _lblWindAltitude;
        private TrackBar _forecastTrackBar;
        private Label _lblForecastMin;
        private Label _lblForecastMax;
        private Label _lblForecastCurrentValue;
        private TrackBar _forecastAltitudeTrackBar;
        private Panel _windSettingsPanel;

        /// <summary>
        /// The guards run in order: no archives, an archive with no file name, then a busy worker.
        /// A request made while the worker is busy is dropped, not queued.
        /// </summary>
        void RunBackgroundUpdate()
        {
            if (_weatherDataArchiveInfos.Count < 1)
            {
                return;
            }

            // Populate set the trackbar maximum to Count - 1, so the value is always a valid
            // index.
            var weatherDataArchiveInfo = _weatherDataArchiveInfos[_forecastTrackBar.Value];

            if (weatherDataArchiveInfo.Filename == null)
            {
                return;
            }

            if (!_backgroundLoader.IsBusy)
            {
                _windDataDownloadProgress.Visible = true;
                _windDataDownloadProgress.Start();
                _backgroundLoader.RunWorkerAsync(weatherDataArchiveInfo);
            }
        }

        /// <summary>
        /// Set by the owner and called without a null check, so it must be assigned before the
        /// check box or the altitude trackbar is used.
        /// </summary>
        internal Garvelin.Components.Common.Extensions.Procedure ApplyFilters
        {
            get; set;
        }

        /// <summary>
        /// Anything other than checked with data available, including a check when no wind data
        /// exists, forces the box back to unchecked. It then disables the settings and reapplies
        /// the filters without the overlay.
        /// </summary>
        private void _cbxShowWind_CheckedChanged(object sender, EventArgs e)
        {
            if (_cbxShowWind.CheckState == CheckState.Checked &&
                WindService.IsWindDataAvailable())
            {
                if (Populate())
                {
                    RunBackgroundUpdate();

                    _windSettingsPanel.Enabled = true;
                }
            }
            else
            {
                _cbxShowWind.CheckState = CheckState.Unchecked;
                _windSettingsPanel.Enabled = false;
                ApplyFilters();
            }
        }

        private void _forecastAltitudeTrackBar_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // The value is in the user's altitude unit, matching the Distance that DoWork
                // builds from it.
                _selectedAltitude = _forecastAltitudeTrackBar.Value;
                _txtAltitude.Text = _selectedAltitude.ToString();
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Forecast altitude change", ex);
            }
        }
 

       /// <summary>
       /// Only reapplies the filters. The new altitude reaches the worker only at the next
       /// RunBackgroundUpdate.
       /// </summary>
       private void _forecastAltitudeTrackBar_MouseUp(object sender, MouseEventArgs e)
        {
            ApplyFilters();
        }


        private void _forecastTrackBar_ValueChanged(object sender, EventArgs e)
        {
            
            // let mouse up do the work as we could be in the middle of a scroll
        }
        /// <summary>
        /// Loading only on release avoids starting a download for every intermediate value while
        /// dragging.
        /// </summary>
        private void _forecastTrackBar_MouseUp(object sender, MouseEventArgs e)
        {
            RunBackgroundUpdate();
        }
 

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._backgroundLoader = new System.ComponentModel.BackgroundWorker();
            this._txtAltitude = new System.Windows.Forms.TextBox();
            this._forecastTrackBar = new System.Windows.Forms.TrackBar();
            this._lblForecastMin = new System.Windows.Forms.Label();
            this._lblForecastMax = new System.Windows.Forms.Label();
            this._lblForecastCurrentValue = new System.Windows.Forms.Label();
            this._forecastAltitudeTrackBar = new System.Windows.Forms.TrackBar();
            this._windSettingsPanel = new System.Windows.Forms.Panel();
            this._lblWindAltitude = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._cbxShowWind = new PRITEDEX.Freedom.Desktop.UI.UserControls.GarvelinCheckBox();
            this._windDataDownloadProgress = new Garvelin.Desktop.Controls.CircularProgressControl();
            ((System.ComponentModel.ISupportInitialize)(this._forecastTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._forecastAltitudeTrackBar)).BeginInit();
            this._windSettingsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _backgroundLoader
            // 
            this._backgroundLoader.DoWork += new System.ComponentModel.DoWorkEventHandler(this._backgroundLoader_DoWork);
            this._backgroundLoader.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this._backgroundLoader_RunWorkerCompleted);
            // 
            // _txtAltitude
            // 
            this._txtAltitude.Location = new System.Drawing.Point(154, 104);
            this._txtAltitude.Name = "_txtAltitude";
            this._txtAltitude.Size = new System.Drawing.Size(47, 20);
            this._txtAltitude.TabIndex = 2;
            this._txtAltitude.Text = "0";
            this._txtAltitude.TextChanged += new System.EventHandler(this._txtAltitude_TextChanged);
            // 
            // _forecastTrackBar
            // 
            this._forecastTrackBar.Location = new System.Drawing.Point(0, 3);
            this._forecastTrackBar.Name = "_forecastTrackBar";
            this._forecastTrackBar.Size = new System.Drawing.Size(205, 45);
            this._forecastTrackBar.TabIndex = 8;
            this._forecastTrackBar.ValueChanged += new System.EventHandler(this._forecastTrackBar_ValueChanged);
            this._forecastTrackBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this._forecastTrackBar_MouseUp);
            // 
            // _lblForecastMin
            // 
            this._lblForecastMin.AutoSize = true;
            this._lblForecastMin.Location = new System.Drawing.Point(6, 35);
            this._lblForecastMin.Name = "_lblForecastMin";
            this._lblForecastMin.Size = new System.Drawing.Size(45, 13);
            this._lblForecastMin.TabIndex = 9;
            this._lblForecastMin.Text = "-1 hours";
            this._lblForecastMin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _lblForecastMax
            // 
            this._lblForecastMax.Location = new System.Drawing.Point(142, 35);
            this._lblForecastMax.Name = "_lblForecastMax";
            this._lblForecastMax.Size = new System.Drawing.Size(58, 13);
            this._lblForecastMax.TabIndex = 10;
            this._lblForecastMax.Text = "+48 hours";
            this._lblForecastMax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _lblForecastCurrentValue
            // 
            this._lblForecastCurrentValue.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._lblForecastCurrentValue.Location = new System.Drawing.Point(9, 50);
            this._lblForecastCurrentValue.Name = "_lblForecastCurrentValue";
            this._lblForecastCurrentValue.Size = new System.Drawing.Size(191, 17);
            this._lblForecastCurrentValue.TabIndex = 11;
            this._lblForecastCurrentValue.Text = "12 hrs";
            this._lblForecastCurrentValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _forecastAltitudeTrackBar
            // 
            this._forecastAltitudeTrackBar.LargeChange = 250;
            this._forecastAltitudeTrackBar.Location = new System.Drawing.Point(207, 5);
            this._forecastAltitudeTrackBar.Maximum = 8000;
            this._forecastAltitudeTrackBar.Name = "_forecastAltitudeTrackBar";
            this._forecastAltitudeTrackBar.Orientation = System.Windows.Forms.Orientation.Vertical;
            this._forecastAltitudeTrackBar.Size = new System.Drawing.Size(45, 130);
            this._forecastAltitudeTrackBar.SmallChange = 250;
            this._forecastAltitudeTrackBar.TabIndex = 12;
            this._forecastAltitudeTrackBar.TickFrequency = 250;
            this._forecastAltitudeTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this._forecastAltitudeTrackBar.ValueChanged += new System.EventHandler(this._forecastAltitudeTrackBar_ValueChanged);
            this._forecastAltitudeTrackBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this._forecastAltitudeTrackBar_MouseUp);
            // 
            // _windSettingsPanel
            // 
            this._windSettingsPanel.Controls.Add(this._forecastAltitudeTrackBar);
            this._windSettingsPanel.Controls.Add(this._txtAltitude);
            this._windSettingsPanel.Controls.Add(this._lblForecastCurrentValue);
            this._windSettingsPanel.Controls.Add(this._lblWindAltitude);
            this._windSettingsPanel.Controls.Add(this._lblForecastMax);
            this._windSettingsPanel.Controls.Add(this._lblForecastMin);
            this._windSettingsPanel.Controls.Add(this._forecastTrackBar);
            this._windSettingsPanel.Location = new System.Drawing.Point(3, 39);
            this._windSettingsPanel.Name = "_windSettingsPanel";
            this._windSettingsPanel.Size = new System.Drawing.Size(250, 138);
            this._windSettingsPanel.TabIndex = 14;
            // 
            // _lblWindAltitude
            // 
            this._lblWindAltitude.BackColor = System.Drawing.Color.Transparent;
            this._lblWindAltitude.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblWindAltitude.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblWindAltitude.Location = new System.Drawing.Point(21, 104);
            this._lblWindAltitude.Name = "_lblWindAltitude";
            this._lblWindAltitude.Size = new System.Drawing.Size(127, 20);
            this._lblWindAltitude.TabIndex = 6;
            this._lblWindAltitude.Text = "Wind altitude:";
            this._lblWindAltitude.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _cbxShowWind
            // 
            this._cbxShowWind.AutoSize = true;
            this._cbxShowWind.Location = new System.Drawing.Point(10, 13);
            this._cbxShowWind.Name = "_cbxShowWind";
            this._cbxShowWind.Size = new System.Drawing.Size(78, 17);
            this._cbxShowWind.TabIndex = 13;
            this._cbxShowWind.Text = "Show wind";
            this._cbxShowWind.UseVisualStyleBackColor = true;
            this._cbxShowWind.CheckedChanged += new System.EventHandler(this._cbxShowWind_CheckedChanged);
            // 
            // _windDataDownloadProgress
            // 
            this._windDataDownloadProgress.BackColor = System.Drawing.Color.Transparent;
            this._windDataDownloadProgress.Interval = 80;
            this._windDataDownloadProgress.Location = new System.Drawing.Point(217, 3);
            this._windDataDownloadProgress.MinimumSize = new System.Drawing.Size(28, 28);
            this._windDataDownloadProgress.Name = "_windDataDownloadProgress";
            this._windDataDownloadProgress.Rotation = Garvelin.Desktop.Controls.CircularProgressControl.Direction.Clockwise;
            this._windDataDownloadProgress.Size = new System.Drawing.Size(35, 32);
            this._windDataDownloadProgress.StartAngle = 270;
            this._windDataDownloadProgress.TabIndex = 1;
            this._windDataDownloadProgress.TickColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(58)))), ((int)(((byte)(58)))));
            // 
            // WeatherSidebarPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._windSettingsPanel);
            this.Controls.Add(this._cbxShowWind);
            this.Controls.Add(this._windDataDownloadProgress);
            this.Name = "WeatherSidebarPanel";
            this.Size = new System.Drawing.Size(255, 185);
            ((System.ComponentModel.ISupportInitialize)(this._forecastTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._forecastAltitudeTrackBar)).EndInit();
            this._windSettingsPanel.ResumeLayout(false);
            this._windSettingsPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion
    }
}
