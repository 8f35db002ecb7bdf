/*
 * Lets the user pick routes and recorded flight logs and writes the checked ones into one GPX
 * file. The constructor fills two checked lists from the active route, the saved routes and all
 * flight logs. The export button then asks for a file name and passes each checked item to a
 * GpxExporter.
 */
using Garvelin.RoutePlan;
using Garvelin.RoutePlan.Gpx;
using PRITEDEX.Freedom.Presentation;
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace PRITEDEX.Freedom.Desktop.UI
{
	public class GpxExportOptionsForm : GpxOptionsForm
	{
		public GpxExportOptionsForm()
		{
			InitializeComponent();
			SetDescriptionText("Select the route and recorded flights to include in the exported GPX");
		}

		public GpxExportOptionsForm(RouteManager routeLayerPresenter, FlightLogPresenter flightLogPresenter)
			: this()
		{
			// The active route is listed first and pre-checked. A saved route that compares equal
			// to it is skipped, so it is not listed twice.
			var activeRoute = routeLayerPresenter.ActiveRoute;

			if (activeRoute != null)
			{
				_clbRoutes.Items.Add(new RouteEncapsulator(activeRoute), true);
			}

			foreach (var routeName in RouteManager.Instance.SavedRoutes)
			{
				var route = RouteManager.Instance.LoadRoute(routeName);

				if (route != activeRoute)
				{
					_clbRoutes.Items.Add(new RouteEncapsulator(route));
				}
			}

			foreach (var log in flightLogPresenter.AllFlightLogs)
			{
				_clbFlightLogs.Items.Add(new FlightLogEncapsulator(log));
			}
		}

		void _btnExport_Click(object sender, EventArgs e)
		{
			// The suggested name is today's date in yyyy-MM-dd form, passed through SafeFilename.
			var saveDlg = new SaveFileDialog
			{
				DefaultExt = "gpx",
				FileName = Garvelin.IO.FileHelper.SafeFilename(DateTime.Now.ToString("yyyy-MM-dd")),
				Filter = "GPX files (*.gpx)|*.gpx"
			};

			if (saveDlg.ShowDialog() == DialogResult.OK)
			{
				var exporter = new GpxExporter();

				foreach (RouteEncapsulator re in _clbRoutes.CheckedItems)
				{
					exporter.AddRouteAsRte(re.Route);
				}

				foreach (FlightLogEncapsulator fle in _clbFlightLogs.CheckedItems)
				{
					exporter.AddFlightLog(fle.FlightLog, null, null);
				}

				exporter.SaveToFile(saveDlg.FileName);
			}

			// The form closes whether the file was saved or the dialog was cancelled.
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
			this._btnExport.Click += new System.EventHandler(this._btnExport_Click);
			// 
			// GpxExportOptionsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(483, 394);
			this.Name = "GpxExportOptionsForm";
			this.Text = "GpxExportOptionsForm";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
