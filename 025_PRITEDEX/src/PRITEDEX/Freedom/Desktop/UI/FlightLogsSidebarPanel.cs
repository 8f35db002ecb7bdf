using Garvelin.Core;
using Garvelin.Desktop.MapEngine.NewEngine;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.Desktop.UI
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using PRITEDEX.Freedom.Domain;
    using PRITEDEX.Freedom.Presentation;
    using Garvelin.Common;
    using Garvelin.Desktop.Controls;
    using Garvelin.Windows.UI.Sidebar;
    using System.IO;

    /// <summary>
    /// panel that shows the flight logs
    /// </summary>
    internal partial class FlightLogsSidebarPanel : UserControl
    {
        /// <summary>
        /// The presenter for flight logs
        /// </summary>
        private readonly FlightLogPresenter _flightLogPresenter;

        /// <summary>
        /// The freedom map
        /// </summary>
        private readonly PRITEDEX.Freedom.Desktop.UI.UserControls.Map _map;

        /// <summary>
        /// Instance of applicable outlook panel.
        /// </summary>
        private PRITEDEX.Freedom.Desktop.UI.UserControls.OutlookPanel _outlookPanel;

        /// <summary>
        /// Gets or sets the OutlookPanel.
        /// </summary>
        /// <value>
        /// The outlook panel.
        /// </value>
        public PRITEDEX.Freedom.Desktop.UI.UserControls.OutlookPanel OutlookPanel
        {
            get { return this._outlookPanel; }
            set { this.SetOutlookPanel(value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FlightLogsSidebarPanel"/> class.
        /// Standard constructor
        /// </summary>
        public FlightLogsSidebarPanel()
        {
            // The Load handler is attached before InitializeComponent. It runs only when the
            // control is first shown, after the map constructor has set _map and
            // _flightLogPresenter. The parameterless constructor alone leaves both null.
            Load += OnLoadHandler;
            InitializeComponent();
        }

        private void OnLoadHandler(object sender, EventArgs e)
        {
            PopulateFlightLogs();
            
            // Load runs once per control, so these handlers are attached once, after the first
            // population.
            this._sectionControl.FlightlogSelected += this._sectionControl_FlightlogSelected;
            this._sectionControl.FlightlogDeselected += this._sectionControl_FlightlogDeselected;
            this._sectionControl.FlightlogInfoSelected += this._sectionControl_FlightlogInfoSelected;
            this._sectionControl.FlightlogDeleteSelected += this._sectionControl_FlightlogDeleteSelected;
            this._sectionControl.FlightlogExportSelected += this._sectionControl_FlightlogExportSelected;

        }


        /// <summary>
        /// Event handler for when selecting to export flight logs
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event arguments</param>
        void _sectionControl_FlightlogExportSelected(object sender, Garvelin.Common.EventArgs<List<FlightLog>> e)
        {
            // One save dialog opens per log, and cancelling skips only that log.
            foreach (FlightLog log in e.Value)
            {
                SaveFileDialog saveDlg = new SaveFileDialog
                    {
                        DefaultExt = "gpx",
                        FileName = log.Name,
                        Filter = "GPX files (*.gpx)|*.gpx"
                    };
                
                if (saveDlg.ShowDialog() == DialogResult.OK)
                {
                    // DefaultExt makes the dialog add ".gpx" when the typed name has no extension.
                    Garvelin.RoutePlan.Gpx.GpxExporter.Export(log, saveDlg.FileName);
                }
            }
        }

        /// <summary>
        /// Event handler for when selecting to delete the selected flights
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event arguments</param>
        void _sectionControl_FlightlogDeleteSelected(object sender, Garvelin.Common.EventArgs<List<FlightLog>> e)
        {
            // The plural message is used only for more than one log; a single log uses the
            // singular one.
            string messageId = e.Value.Count > 1
                                   ? "SideBar.ConfirmFlightLogsDeletion" : "SideBar.ConfirmFlightLogDeletion";

            if (GarvelinMessageBox.Show(ParentForm, messageId, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
             
                foreach (FlightLog log in e.Value)
                {
                    // The log is hidden from the map before it is soft-deleted. Its document is
                    // then looked up in FlightLogsDirectory by file name only, so a stored name of
                    // "old\a.log" resolves to FlightLogsDirectory\a.log.
                    this._flightLogPresenter.HideFlightLog(log);
                    this._flightLogPresenter.SoftDelete(log);
                    Document doc =
                        DocumentManager.Instance.GetDocument(Path.Combine(SystemSettings.Current.FlightLogsDirectory, Path.GetFileName(log.LogFileName)));

                    // A log with no matching document is still hidden and soft-deleted.
                    if (doc != null)
                        DocumentManager.Instance.EnqueueForDeletion(doc);
                   
                }

                // Documents are deleted in one pass, only after every selected log has been
                // queued.
                DocumentManager.Instance.DeleteAll();

                // The list is rebuilt before the redraw, so the sidebar and the map both reflect
                // the deletion.
                this.PopulateFlightLogs();

                this._map.MapEngine.RedrawVectorImage();
            }
        }

        /// <summary>
        /// Event handler for when selecting to show info on particular flight log
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event arguments</param>
        private void _sectionControl_FlightlogInfoSelected(object sender, Garvelin.Common.EventArgs<FlightLog> e)
        {
            // The details form is disposed on close, and the list is refreshed only when it
            // returns OK.
            using (FlightLogDetailsForm _fmFlightLogDetailsForm = new FlightLogDetailsForm(this._flightLogPresenter, e.Value))
            {
                if (_fmFlightLogDetailsForm.ShowDialog() == DialogResult.OK)
                {
                    this.PopulateFlightLogs();
                }
            }
        }

        /// <summary>
        /// Event handler for when a flight log gets hidden
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event arguments</param>
        private void _sectionControl_FlightlogDeselected(object sender, Garvelin.Common.EventArgs<FlightLog> e)
        {
            this._flightLogPresenter.HideFlightLog(e.Value);
            this._map.MapEngine.RedrawVectorImage();
        }

        /// <summary>
        /// Event handler for when a flight log gets selected
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event arguments</param>
        private void _sectionControl_FlightlogSelected(object sender, Garvelin.Common.EventArgs<FlightLog> e)
        {
            this._flightLogPresenter.ShowFlightLog(e.Value);
            this._map.MapEngine.RedrawVectorImage();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FlightLogsSidebarPanel"/> class.
        /// Main constructor that takes a map
        /// </summary>
        /// <param name="map">The map.</param>
        /// <param name="flightLogPresenter">The flight log presenter.</param>
        public FlightLogsSidebarPanel(PRITEDEX.Freedom.Desktop.UI.UserControls.Map map, FlightLogPresenter flightLogPresenter) : this()
        {
         
            this._map = map;
            this._flightLogPresenter = flightLogPresenter;
        }

        /// <summary>
        /// Setter for OutlookPanel property
        /// </summary>
        /// <param name="outlookPanel">Value to set for OutlookPanel property.</param>
        private void SetOutlookPanel(PRITEDEX.Freedom.Desktop.UI.UserControls.OutlookPanel outlookPanel)
        {
            this._outlookPanel = outlookPanel;
            if (this._outlookPanel != null)
            {
                this._outlookPanel.Expanded += this._outlookPanel_Expanded;
            }
        }

        /// <summary>
        /// Handles showing or hiding the content depending on expanded state
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event arguments</param>
        private void _outlookPanel_Expanded(object sender, Garvelin.Common.EventArgs<bool> e)
        {
            Console.WriteLine("Flight logs outlook panel expanded = {0}", e.Value);
            // Only expanding repopulates; collapsing leaves the list as it was.
            if (e.Value)
            {
                // Repopulate the Flight Logs so the list is up to date
                this.PopulateFlightLogs();
            }
        }

        /// <summary>
        /// Populate the list of flight logs, grouped by month
        /// </summary>
        public void PopulateFlightLogs()
        {
            FlightLogCollection activeFlightLogs = this._flightLogPresenter.AllFlightLogs;

            this._sectionControl.Clear();

            DateTime monthThreshold = new DateTime(2000, 1, 1);

            SectionTableEntry table = null;
            // A new section starts whenever a kept log's month or year differs from the previous
            // kept log's. Logs from one month therefore form one section only when they are
            // adjacent in the collection.
            for (int i = 0; i < activeFlightLogs.Count; i++)
            {
                FlightLog log = activeFlightLogs[i];
                if (!log.IsDeleted)
                {
                    if (log.StartDate.Month != monthThreshold.Month || 
                        log.StartDate.Year != monthThreshold.Year)
                    {
                        if (table != null)
                        {
                            this._sectionControl.AddSection(table);
                        }

                        monthThreshold = log.StartDate;
                        // The section title is the month abbreviation and four-digit year,
                        // formatted in the current culture.
                        table = new SectionTableEntry(monthThreshold.ToString("MMM yyyy"));
                    }

                    table.AddEntry(log);
                }
            }

            // Sections are only added when the next month begins, so the last one is added here.
            // An empty or fully deleted collection produces no sections.
            if (table != null)
            {
                this._sectionControl.AddSection(table);
            }

            // The outlook panel is resized to the section control's height plus its header, only
            // when a panel is attached and expanded.
            if (this.OutlookPanel != null && !this.OutlookPanel.IsCollapsed)
            {
                // Update parent height to fit our requirements 
                this.OutlookPanel.MinimumSize = new System.Drawing.Size(this.OutlookPanel.MinimumSize.Width, this._sectionControl.Height + this.OutlookPanel.HeaderHeight);
                this.OutlookPanel.Height = this.OutlookPanel.MinimumSize.Height;
            }
        }
    }
}
