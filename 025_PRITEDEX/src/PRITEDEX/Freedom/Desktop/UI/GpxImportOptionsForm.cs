/*
 * Reads a user-chosen GPX file and lets the user pick which of its routes and flight logs to keep.
 * The constructor opens the file dialog itself, fills the checked lists from a GpxImporter, and
 * sets DialogResult to OK or Cancel depending on whether a file was chosen. The import button
 * saves each checked route through RouteManager and each checked flight log through the flight-log
 * presenter.
 */
using Garvelin.RoutePlan;
using Garvelin.RoutePlan.Gpx;
using PRITEDEX.Freedom.Presentation;
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace PRITEDEX.Freedom.Desktop.UI
{
	public class GpxImportOptionsForm : GpxOptionsForm
	{
		private readonly RouteManager _routeLayerPresenter;
		private readonly FlightLogPresenter _flightLogPresenter;

		public GpxImportOptionsForm()
		{
			InitializeComponent();
			SetDescriptionText("Select what you want to import. To view an imported Route, use Route Open.");
		}

		public GpxImportOptionsForm(RouteManager routeLayerPresenter, FlightLogPresenter flightLogPresenter)
			: this()
		{
			_routeLayerPresenter = routeLayerPresenter;
			_flightLogPresenter = flightLogPresenter;

			var openDlg = new OpenFileDialog
			{
				DefaultExt = "gpx",
				Filter = "GPX files (*.gpx)|*.gpx",
				Multiselect = false
			};

			if (openDlg.ShowDialog() == DialogResult.OK)
			{
				GpxImporter importer = GpxImporter.FromFile(openDlg.FileName);

				// The importer's WptRoute, when present, is listed ahead of its other routes.
				Garvelin.Components.Common.Route wpt = importer.WptRoute;
				if (wpt != null)
				{
					_clbRoutes.Items.Add(new RouteEncapsulator(wpt));
				}

				foreach (Garvelin.Components.Common.Route route in importer.Routes)
				{
					_clbRoutes.Items.Add(new RouteEncapsulator(route));
				}

				foreach (FlightLogDataWrapper flog in importer.FlightLogs)
				{
					_clbFlightLogs.Items.Add(flog);
				}

				// When the file yields exactly one item in total, that item is pre-checked. For
				// example, one route and no logs checks the route. With two or more items, nothing
				// is pre-checked.
				if (_clbRoutes.Items.Count == 1 && _clbFlightLogs.Items.Count == 0)
				{
					_clbRoutes.SetItemChecked(0, true);
				}
				if (_clbRoutes.Items.Count == 0 && _clbFlightLogs.Items.Count == 1)
				{
					_clbFlightLogs.SetItemChecked(0, true);
				}

				DialogResult = DialogResult.OK;
			}
			else
			{
				DialogResult = DialogResult.Cancel;
			}
		}

		void _btnImport_Click(object sender, EventArgs e)
		{
			if (_clbRoutes.CheckedItems.Count > 0)
			{
				foreach (RouteEncapsulator re in _clbRoutes.CheckedItems)
				{
					RouteManager.Instance.TrySaveRoute(re.Route, re.Route.Name);
				}
			}

			if (_clbFlightLogs.CheckedItems.Count > 0)
			{
				foreach (FlightLogDataWrapper flog in _clbFlightLogs.CheckedItems)
				{
					_flightLogPresenter.SaveFlightLog(flog.GpsData, flog.FlightLog);
				}
				// This runs only when at least one flight log was saved.
				PRITEDEX.Freedom.Service.FlightLogService.CheckFlightLogSummaryIntegrity();
			}

			Close();
		}

		void _btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private IContainer components;

		/// <summary>
		/// The base form's _btnExport acts as the import button here.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// _btnCancel
			// 
			this._btnCancel.Click += new System.EventHandler(this._btnCancel_Click);
			// 
			// _btnExport
			// 
			this._btnExport.Click += new System.EventHandler(this._btnImport_Click);
			// 
			// GpxImportOptionsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(483, 394);
			this.Name = "GpxImportOptionsForm";
			this.Text = "GpxImportOptionsForm";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
