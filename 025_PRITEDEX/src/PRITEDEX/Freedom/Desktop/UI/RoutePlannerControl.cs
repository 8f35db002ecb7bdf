/*
 * Hosts an editable route plan: a strip of airfield-information editors above a list of leg
 * editors, with totals, global options and a fuel summary. OpenRoutePlan loads a RoutePlan into
 * these editors, and the editors call back into AddLeg, RemoveLeg, AddAirfieldInfo and
 * RemoveAifieldInfo, which change the model list and the control list together. UpdateLegStats is
 * the central recalculation: it renumbers legs, chains their times, saves and repopulates each
 * leg, then refreshes the totals and the fuel figures. Fuel totals and the weight-and-balance tab
 * are refreshed through PopulateFuelBurn. Print assembles an HTML printout from an embedded
 * template; ToHtml supplies this control's own section of it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Garvelin.Components.Analytics;
using Garvelin.Components.Common;
using Garvelin.Desktop.Controls;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.UI.Drawing;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.Desktop.Controls.Html;
using Garvelin.Desktop.MapEngine;
using Garvelin.ThunderCloud;
using PRITEDEX.Freedom.RoutePlanning;

namespace PRITEDEX.Freedom.Desktop.UI
{
	public partial class RoutePlannerControl : UserControl, IHtmlConvertible
	{
		/// <summary>
		/// The plan being edited. It is replaced by OpenRoutePlan, and many handlers write user
		/// edits straight into it.
		/// </summary>
		private RoutePlan _routePlan;
		/// <summary>
		/// Backing values for the Colours designer properties below; the A pair uses fixed colours
		/// and the B pair uses theme colours.
		/// </summary>
		private Color _rowBackgroundStartA = Color.FromArgb(220, 220, 240);
		private Color _rowBackgroundEndA = Color.FromArgb(230, 230, 255);
		private Color _rowBackgroundStartB = GarvelinTheme.ActiveItemGradient1;
		private Color _rowBackgroundEndB = GarvelinTheme.ActiveItemGradient2;
		/// <summary>
		/// Shared vocabulary lookup used for localised labels and messages.
		/// </summary>
		private readonly VocabularyService _vocab = VocabularyService.Instance;

		public RoutePlannerControl()
		{
			InitializeComponent();

			// Theme gradients replace the colours set in the designer, so these lines must run
			// after InitializeComponent.
			_totalsPanel.GradientStartColor = _globalLegOptionsPanel.GradientStartColor = _titlePanel.GradientStartColor = GarvelinTheme.InactiveItemGradient1;
			_totalsPanel.GradientEndColor = _globalLegOptionsPanel.GradientEndColor = _titlePanel.GradientEndColor = GarvelinTheme.InactiveItemGradient2;

			_airfieldInfoTitlePanel.BackColor = _legsTitlesPanel.BackColor = GarvelinTheme.ActiveItemGradient2;

			// The control starts with a fresh plan for the globally selected aircraft, holding one
			// empty airfield entry so the airfield strip has a row to show.
			_routePlan = new RoutePlan {Title = _vocab.GetText("RoutePlan.NewRoutePlanTitle"), Aircraft = AircraftManager.SelectedAircraft};
			_routePlan.AirfieldInformation.Add(new RoutePlanAirfieldInformation());

			_cmbAircraftSelection.SelectedAircraftChanged += _cmbAircraftSelection_SelectedAircraftChanged;
            _cmbAircraftSelection.AircraftEditorClosed += _cmbAircraftSelection_AircraftEditorClosed;
			// UnitSettings.Current can outlive this control, so OnDisposed removes this
			// subscription again.
			UnitSettings.Current.PreSave += UnitSettingsPreSave;
			Disposed += OnDisposed;
			
			_totalsPanel.HtmlWidth = _legsTitlesPanel.HtmlWidth = _airfieldInfoTitlePanel.HtmlWidth = "100%";
			_txtGlobalMagneticVariation.TextAlign = HorizontalAlignment.Center;
			_txtAirspeed.TextAlign = HorizontalAlignment.Right;

			_txtRouteFuelBurn.TextAlign = HorizontalAlignment.Right;
			_txtTaxiFuel.TextAlign = HorizontalAlignment.Right;
			_txtReserveFuel.TextAlign = HorizontalAlignment.Right;
			_txtTotalFuelBurn.TextAlign = HorizontalAlignment.Right;

			SetVocab();

			// Because _routePlan is already set, OpenRoutePlan runs ClearForm first and then
			// reinstalls this same plan object.
			OpenRoutePlan(_routePlan);
		}

		/// <summary>
		/// Rebuilds the column headers whose text includes a unit name, such as the altitude unit
		/// on the safe-altitude and plan-altitude headers.
		/// </summary>
		private void SetVocab()
		{
			_lblSafeAltitude.Text = _vocab.GetFormat("GarvelinMainForm._lblSafeAltitude", _vocab.GetEnumText(UnitSettings.Current.AltitudeUnit, true));
			_lblPlanAlt.Text = _vocab.GetFormat("GarvelinMainForm._lblPlanAlt", _vocab.GetEnumText(UnitSettings.Current.AltitudeUnit, true));
			_lblGroundSpeed.Text = _vocab.GetFormat("GarvelinMainForm._lblGroundSpeed", _vocab.GetEnumText(UnitSettings.Current.AirspeedUnit, true));
			_lblDistanceNauticalMiles.Text = _vocab.GetFormat("GarvelinMainForm._lblDistanceNauticalMiles", _vocab.GetEnumText(UnitSettings.Current.DistanceUnit, true));
		}

		private void OnDisposed(object sender, EventArgs e)
		{
			UnitSettings.Current.PreSave -= UnitSettingsPreSave;
		}

		/// <summary>
		/// Runs before unit settings are saved, so editors and headers switch to the new units.
		/// </summary>
		private void UnitSettingsPreSave(object sender, EventArgs e)
		{
			SetupUnits();
			SetVocab();
		}

        /// <summary>
        /// Re-populates weight and balance after the aircraft editor closes, since the aircraft
        /// data may have changed; this is skipped when that tab has not been created.
        /// </summary>
        void _cmbAircraftSelection_AircraftEditorClosed(object sender, EventArgs e)
        {
            if(WeightAndBalanceTab.WeightAndBalance != null)
            {
                WeightAndBalanceTab.WeightAndBalance.Populate(_routePlan);
            }
        }

		/// <summary>
		/// A new aircraft sets the cruise airspeed and becomes the global selection. Stats are
		/// recomputed because fuel burn and ground speed depend on the aircraft.
		/// </summary>
		void _cmbAircraftSelection_SelectedAircraftChanged(object sender, AircraftEventArgs e)
		{
			_routePlan.Aircraft = e.Aircraft;
			if(_routePlan.Aircraft != null)
			{
				_txtAirspeed.Value = _routePlan.Aircraft.CruiseSpeed;
			}
			AircraftManager.SelectedAircraft = e.Aircraft;

			UpdateLegStats();
		}

		/// <summary>
		/// Pushes the current unit settings to the speed and distance fields and to every leg
		/// editor.
		/// </summary>
		private void SetupUnits()
		{
			_txtAirspeed.Units = UnitSettings.Current.AirspeedUnit;
			_txtTotalDistance.Units = UnitSettings.Current.DistanceUnit;
			_txtAverageGroundSpeed.Units = UnitSettings.Current.AirspeedUnit;

			for(int i = 0; i < LegCount; i++)
			{
				LegEditors[i].SetupUnits();
			}
		}

		/// <summary>
		/// A null plan, for example from a failed load, leaves the form unchanged.
		/// </summary>
		public void OpenRoutePlan([CanBeNull] RoutePlan routePlan)
		{
			if(routePlan == null)
			{
				return;
			}

			// Layout stays suspended while editors are added one by one, and is resumed once near
			// the end.
			_legsFlowLayoutPanel.SuspendLayout();
			_airfieldInfoFlowLayoutPanel.SuspendLayout();

			if(_routePlan != null)
			{
				ClearForm();
			}

			_routePlan = routePlan;
			// A plan that names an aircraft makes it the global selection; a plan without one
			// takes the current global selection instead.
			if(routePlan.Aircraft != null)
			{
				AircraftManager.SelectedAircraft = _routePlan.Aircraft;
				_txtAirspeed.Value = _routePlan.Aircraft.CruiseSpeed;
			}
			else
			{
				_cmbAircraftSelection.SelectedAircraft = AircraftManager.SelectedAircraft;
				_routePlan.Aircraft = _cmbAircraftSelection.SelectedAircraft;
			}

            foreach (RoutePlanAirfieldInformation airfieldInfo in _routePlan.AirfieldInformation)
            {
                // Airfield entries whose ICAO code is exactly "EGZZ" get no editor here; this
                // check does not trim, unlike the checks in HasAnyRelatedApproachPlates and the
                // plates button.
                if (airfieldInfo.IcaoCode != "EGZZ")
                {
                    AddAirfieldInfoEditor(null, airfieldInfo);
                }
            }

			foreach(RoutePlanLeg leg in _routePlan.Legs)
			{
				// An index of -1 appends each editor, so leg editors follow the order of the
				// plan's Legs list.
				AddLegEditor(-1, leg);
			}

			// Setting the text raises _txtTitle_TextChanged, which writes the same title back into
			// the plan.
			_txtTitle.Text = _routePlan.Title;

			UpdateAirfieldInfoEditors();
			UpdateLegStats();
			_airfieldInfoFlowLayoutPanel.ResumeLayout(true);
			_legsFlowLayoutPanel.ResumeLayout(true);
			PopulateFuelBurn();

			// The map's active route is only replaced when it differs from the plan's route, which
			// avoids needless reloads.
			if(_routePlan.Route != null && !_routePlan.Route.EqualsRoute(Garvelin.RoutePlan.RouteManager.Instance.ActiveRoute))
			{
				Garvelin.RoutePlan.RouteManager.Instance.ActiveRoute = _routePlan.Route;
			}

			if(WeightAndBalanceTab.WeightAndBalance != null)
			{
				WeightAndBalanceTab.WeightAndBalance.Populate(_routePlan);
			}

			GarvelinMainForm.Instance.ReloadMap();

            _btnChooseApproachPlates.Visible = HasAnyRelatedApproachPlates;
		}

        /// <summary>
        /// True when any trimmed, non-null ICAO code other than "EGZZ" among the airfield editors
        /// has at least one approach plate.
        /// </summary>
        private bool HasAnyRelatedApproachPlates
        {
            get
            {
                IList<string> icaoCodes = new List<string>();
                foreach (RoutePlannerAirfieldInfoControl airfieldInfoPanel in _airfieldInfoFlowLayoutPanel.Controls)
                {
                    if (airfieldInfoPanel.AirfieldInfo.IcaoCode != null && airfieldInfoPanel.AirfieldInfo.IcaoCode.Trim() != "EGZZ")
                    {
                        icaoCodes.Add(airfieldInfoPanel.AirfieldInfo.IcaoCode.Trim());
                    }
                }

                return ApproachPlatePicker.GetAllApproachPlatesForAirfieldCodes(icaoCodes).Count > 0;
            }
        }

		/// <summary>
		/// Total fuel is reserve plus taxi plus route burn. For example, with reserve 20, taxi 5
		/// and route 42.5, the total shows 67.5 in the field units.
		/// </summary>
		private void PopulateFuelBurn()
		{
			_txtReserveFuel.Value = _routePlan.FuelForReserve;
			_txtTaxiFuel.Value = _routePlan.FuelForTaxi;
			_txtRouteFuelBurn.Value = _routePlan.CalculateFuelBurnVolume();
			_txtTotalFuelBurn.Value = _txtReserveFuel.Value + _txtTaxiFuel.Value + _txtRouteFuelBurn.Value;

			if(WeightAndBalanceTab.WeightAndBalance != null)
			{
				// Hourly consumption is the route burn divided by the plan's total time in hours:
				// 42.5 over 1.5 hours gives about 28.3 per hour.
				WeightAndBalanceTab.WeightAndBalance.RouteHourlyFuelConsumption = _txtRouteFuelBurn.Value / (float) _routePlan.TotalTime.TotalHours;
				WeightAndBalanceTab.WeightAndBalance.SafetyMarginFuel = _txtReserveFuel.Value + _txtTaxiFuel.Value;
				WeightAndBalanceTab.WeightAndBalance.Populate(_routePlan);
			}
		}

		public void OpenRoutePlan(string path)
		{
			OpenRoutePlan(RoutePlanManager.LoadRoutePlanAtPath(path));
		}

		/// <summary>
		/// Empties the editors before another plan is loaded. LegEditors returns a new list, so
		/// removing legs while looping over it is allowed.
		/// </summary>
		private void ClearForm()
		{
			_airfieldInfoFlowLayoutPanel.Controls.Clear();

			foreach(RoutePlannerLegControl leg in LegEditors)
			{
				// RemoveLeg also drops each leg from the plan still held in _routePlan, and it
				// recomputes stats after every removal.
				RemoveLeg(leg);
			}

            for (int i = 0; i < _airfieldInfoFlowLayoutPanel.Controls.Count; i++)
            {
                RemoveAifieldInfo((RoutePlannerAirfieldInfoControl)_airfieldInfoFlowLayoutPanel.Controls[i]);
            }

			_routePlan = null;
		}

		/// <summary>
		/// Saves first and only then shows the confirmation message.
		/// </summary>
		public void SaveRoutePlan()
		{
			RoutePlanManager.SaveRoutePlan(_routePlan);
			GarvelinMessageBox.Show(ParentForm, "RoutePlannerControl.RoutePlanSavedMessage", MessageBoxButtons.OK);
		}

		public void AddAirfieldInfo()
		{
            AddAirfieldInfo(null, new RoutePlanAirfieldInformation());
		}

        /// <summary>
        /// The model entry is always appended to the end of the list, while the editor can be
        /// placed directly below addBelow.
        /// </summary>
        public void AddAirfieldInfo(RoutePlannerAirfieldInfoControl addBelow, RoutePlanAirfieldInformation airfieldInfo)
        {
            _routePlan.AirfieldInformation.Add(airfieldInfo);
            AddAirfieldInfoEditor(addBelow, airfieldInfo);
        }

        private void AddAirfieldInfoEditor(RoutePlannerAirfieldInfoControl addBelow, RoutePlanAirfieldInformation airfieldInfo)
        {
            RoutePlannerAirfieldInfoControl control = new RoutePlannerAirfieldInfoControl(this, airfieldInfo);
            _airfieldInfoFlowLayoutPanel.Controls.Add(control);

            if (addBelow != null)
            {
                // Moves the new editor to the slot just after addBelow; without addBelow it stays
                // last.
                _airfieldInfoFlowLayoutPanel.Controls.SetChildIndex(control,
                    _airfieldInfoFlowLayoutPanel.Controls.IndexOf(addBelow) + 1);
            }

            UpdateAirfieldInfoEditors();
        }

		public void RemoveAifieldInfo(RoutePlannerAirfieldInfoControl airfieldInfoEditor)
		{
			_routePlan.AirfieldInformation.Remove(airfieldInfoEditor.AirfieldInfo);
			_airfieldInfoFlowLayoutPanel.Controls.Remove(airfieldInfoEditor);
			UpdateAirfieldInfoEditors();
		}

        public int AirfieldInfoCount
        {
            get
            {
                return _airfieldInfoFlowLayoutPanel.Controls.Count;
            }
        }

        /// <summary>
        /// Deletion is only enabled when more than one airfield editor exists, so the last one
        /// cannot be removed; odd indexes get the alternate background.
        /// </summary>
        private void UpdateAirfieldInfoEditors()
        {
            bool enableDeletion = AirfieldInfoCount > 1;

            for (int i = 0; i < AirfieldInfoCount; i++)
            {
                RoutePlannerAirfieldInfoControl editor = (RoutePlannerAirfieldInfoControl) _airfieldInfoFlowLayoutPanel.Controls[i];
                editor.EnableDeletion = enableDeletion;
                editor.AlternateBackgroundColour = i % 2 == 1;
            }
        }

		/// <summary>
		/// Order matters here: units first, then per-leg saving and recalculation, then the totals,
		/// then fuel, which reads the updated TotalTime.
		/// </summary>
		internal void UpdateLegStats()
		{
			SetupUnits();

			int totalSpeed = 0;
			// The first leg's ETE is the starting time, or today at midnight when there are no
			// legs.
			DateTime cumulativeEteTime = LegCount > 0 ? LegEditors[0].EteTime : DateTime.Today;

			for(int i = 0; i < _legsFlowLayoutPanel.Controls.Count; i++)
			{
				RoutePlannerLegControl leg = _legsFlowLayoutPanel.Controls[i] as RoutePlannerLegControl;
				if(leg != null)
				{
					leg.LegIndex = i + 1;
					leg.AlternateBackgroundColour = i%2 == 1;
					// Each later leg starts when the previous one ends. For example, if leg 1
					// starts at 10:00 and takes 900 s, leg 2 is set to 10:15.
					if(i > 0)
					{
						leg.EteTime = cumulativeEteTime;
					}
					cumulativeEteTime = cumulativeEteTime.AddSeconds(leg.TimeSeconds);
					// The editor's values are saved into its leg before fuel burn is calculated
					// and before Populate redisplays the result.
					leg.Save();

					if(_routePlan.Aircraft != null)
					{
						_routePlan.CalculateFuelBurnForLeg(leg.Leg);
						totalSpeed += (int)Math.Round(leg.Leg.GroundSpeed.GetValue(_routePlan.Aircraft.SpeedUnits));
					}

					leg.Populate();
				}
			}

			_txtTotalDistance.Value = _routePlan.TotalDistance;
			// Hours are not wrapped at 24: 26 h 5 min shows as "26:05", and 95 minutes shows as
			// "01:35".
			_lblTotalTimeHours.Text = $"{(int) _routePlan.TotalTime.TotalHours:00}:{_routePlan.TotalTime.Minutes:00}";
			// A zero total time gives Speed.Zero rather than dividing distance by zero.
			_txtAverageGroundSpeed.Value = _routePlan.TotalTime.TotalSeconds == 0 ? Speed.Zero : new Speed(_routePlan.TotalDistance, _routePlan.TotalTime);

			PopulateFuelBurn();
		}

		/// <summary>
		/// A non-negative index inserts at the same position in the model and in the panel, which
		/// keeps the two in step; -1 appends.
		/// </summary>
		public void AddLeg(int index)
		{
			RoutePlanLeg newLeg = new RoutePlanLeg();
			if(index >= 0)
			{
				_routePlan.Legs.Insert(index, newLeg);
			}
			else
			{
				_routePlan.Legs.Add(newLeg);
			}

			AddLegEditor(index, newLeg);
		}

		private void AddLegEditor(int index, RoutePlanLeg leg)
		{
			RoutePlannerLegControl control = new RoutePlannerLegControl(this, leg);
			_legsFlowLayoutPanel.Controls.Add(control);
			control.Populate();

			if(index >= 0)
			{
				_legsFlowLayoutPanel.Controls.SetChildIndex(control, index);
			}

			// The totals panel always sits in the legs panel; moving it to index LegCount keeps it
			// after every leg.
			_legsFlowLayoutPanel.Controls.SetChildIndex(_totalsPanel, LegCount);

			UpdateLegStats();
		}

		public void RemoveLeg(RoutePlannerLegControl leg)
		{
			_routePlan.Legs.Remove(leg.Leg);
			_legsFlowLayoutPanel.Controls.Remove(leg);
			UpdateLegStats();
		}

		public IList<RoutePlannerLegControl> LegEditors
		{
			get
			{
				List<RoutePlannerLegControl> legEditors = new List<RoutePlannerLegControl>(LegCount);
				for(int i = 0; i < _legsFlowLayoutPanel.Controls.Count; i++)
				{
					RoutePlannerLegControl leg = _legsFlowLayoutPanel.Controls[i] as RoutePlannerLegControl;
					if(leg != null)
					{
						legEditors.Add(leg);
					}
				}

				return legEditors;
			}
		}

		/// <summary>
		/// Subtracts one for the totals panel, which is the only non-leg child of the legs panel.
		/// </summary>
		public int LegCount
		{
			get
			{
				return _legsFlowLayoutPanel.Controls.Count - 1;
			}
		}

		#region Colours
		
		[Category("Colours")]
		public Color RowBackgroundStartA
		{
			get { return _rowBackgroundStartA; }
			set { _rowBackgroundStartA = value; }
		}

		[Category("Colours")]
		public Color RowBackgroundEndA
		{
			get { return _rowBackgroundEndA; }
			set { _rowBackgroundEndA = value; }
		}

		[Category("Colours")]
		public Color RowBackgroundStartB
		{
			get { return _rowBackgroundStartB; }
			set { _rowBackgroundStartB = value; }
		}

		[Category("Colours")]
		public Color RowBackgroundEndB
		{
			get { return _rowBackgroundEndB; }
			set { _rowBackgroundEndB = value; }
		}

		#endregion

		public RoutePlan RoutePlan
		{
			get
			{
				return _routePlan;
			}
		}

		/// <summary>
		/// An empty or zero airspeed entry falls back to 100 knots, so callers always get a
		/// non-zero speed.
		/// </summary>
		public Speed Airspeed
		{
			get
			{
				Speed speed = _txtAirspeed.Value;
				if(speed == Speed.Zero)
				{
					speed = new Speed(100, SpeedUnit.Knots);
				}
				return speed;
			}
		}

		/// <summary>
		/// The global magnetic variation is copied to every leg editor, overwriting any value set
		/// on a single leg.
		/// </summary>
		private void _txtGlobalMagneticVariation_TextChanged(object sender, EventArgs e)
		{
			Bearing mv = _txtGlobalMagneticVariation.Value;
			for(int i = 0; i < LegCount; i++)
			{
				LegEditors[i].MagneticVariation = mv;
			}
		}

        private void _btnChooseApproachPlates_Click(object sender, EventArgs e)
        {
            IList<string> icaoCodes = new List<string>();
            foreach (RoutePlannerAirfieldInfoControl airfieldInfoPanel in _airfieldInfoFlowLayoutPanel.Controls)
            {
                if (airfieldInfoPanel.AirfieldInfo.IcaoCode != null && airfieldInfoPanel.AirfieldInfo.IcaoCode.Trim() != "EGZZ")
                {
                    icaoCodes.Add(airfieldInfoPanel.AirfieldInfo.IcaoCode.Trim());
                }
            }

            if (icaoCodes.Count > 0)
            {
                // The picker opens with the plan's current plates; only an OK result replaces
                // them.
                using(ApproachPlatePicker picker = new ApproachPlatePicker(icaoCodes, _routePlan.ApproachPlates))
                {
                    if(picker.ShowDialog() == DialogResult.OK)
                    {
                        _routePlan.ApproachPlates = picker.ApproachPlateTileIds;
                    }
                }
            }
            else
            {
                MessageBox.Show(_vocab.GetText("RoutePlannerControl.NoAirfieldsFoundForApproachPlates"), _vocab.GetText("RoutePlannerControl.NoAirfieldsFoundForApproachPlates"));
            }
        }

		/// <summary>
		/// Weight and balance is repopulated first so the printout reflects the current plan.
		/// </summary>
		public void Print()
		{
			if(WeightAndBalanceTab.WeightAndBalance != null)
			{
				WeightAndBalanceTab.WeightAndBalance.Populate(_routePlan);
			}

			string htmlTemplate;
			// Reads the printout template from a resource embedded in this assembly; the named
			// placeholders below are filled into it.
			using(StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("PRITEDEX.Freedom.Desktop.UI.RoutePlanner.RoutePlannerHtmlTemplate.html")))
			{
				htmlTemplate = reader.ReadToEnd();
			}

			HtmlConvertor convertor = new HtmlConvertor(htmlTemplate);
			convertor.AddHtmlFromVocabulary();
			convertor.AddHtml(Path.Combine(SystemSettings.Current.ImageDirectory, "GarvelinLogoBlueLarge.png"), "RoutePlanHtmlPrintout.garvelinLogoImagePath");
			convertor.AddHtml(_txtTitle.Text, "RoutePlanHtmlPrintout.routeTitle");
			// Passing this control uses ToHtml below to render the airfield and leg tables.
			convertor.AddHtml(this, "RoutePlanHtmlPrintout.routePlan");

			convertor.AddHtml(_txtRouteFuelBurn.Text, "RoutePlanHtmlPrintout.fuelForRouteValue");
			convertor.AddHtml(_txtTaxiFuel.Text, "RoutePlanHtmlPrintout.fuelForTaxiValue");
			convertor.AddHtml(_txtReserveFuel.Text, "RoutePlanHtmlPrintout.fuelForReserveValue");
			convertor.AddHtml(_txtTotalFuelBurn.Text, "RoutePlanHtmlPrintout.fuelTotalValue");

			convertor.AddHtml(WeightAndBalanceTab.WeightAndBalance, "RoutePlanHtmlPrintout.weightAndBalance");

			PrintApproachPlates(convertor);

			HtmlPreviewForm preview = new HtmlPreviewForm(convertor.GenerateHtml());
			preview.Show();
		}

        /// <summary>
        /// Each plate is saved to its own temporary PNG, and plates in portrait orientation are
        /// turned 90 degrees. Plates are grouped two to a table.
        /// </summary>
        private void PrintApproachPlates(HtmlConvertor htmlConvertor)
        {
            if (_routePlan.ApproachPlates.Count > 0)
            {
                htmlConvertor.AddHtml(string.Format("<div class=\"sectionTitle\">{0}</div>" + Environment.NewLine, _vocab.GetText("RoutePlanHtmlPrintout.approachPlatesTitle")), "approachPlates");

                StringBuilder approachPlateDisplay = new StringBuilder("<div align=\"center\">");
                approachPlateDisplay.AppendLine();

                for (int i = 0; i < _routePlan.ApproachPlates.Count; i++)
                {
                    ApproachPlateInfoToFile approachPlate = _routePlan.ApproachPlates[i];
                    string imagePath = Path.GetTempFileName() + ".png";

                    int width, height;
                    using(NativeBitmap img = ApproachPlateService.GetApproachPlateBitmap(approachPlate))
                    {
                        width = img.Width;
                        height = img.Height;
                        using(Bitmap managedBitmap = img.ToManagedBitmap())
                        {
                            if(height > width)
                            {
                                managedBitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            }
                            managedBitmap.Save(imagePath, System.Drawing.Imaging.ImageFormat.Png);
                        }
                    }

                    imagePath = imagePath.Replace("\\", "/");

                    // An even index opens a table and an odd index closes it. With three plates,
                    // plates 0 and 1 share a table and plate 2 opens one that stays unclosed.
                    approachPlateDisplay.AppendFormat("{1}<tr><td><img class=\"approachPlateImage\" style=\"width:800px;\" src=\"file://{0}\" /></td></tr><tr><td>&nbsp;<br />&nbsp;<br /></td></tr>{2}", 
                        imagePath,
                        i % 2 == 0 ? "<table>" : string.Empty, 
                        i % 2 != 0 ? "</table>\n" : string.Empty);
                }

                // Closes the last table when the plate count is odd.
                if (!approachPlateDisplay.ToString().TrimEnd().EndsWith("</table>"))
                {
                    approachPlateDisplay.AppendLine("</table>");
                }

                approachPlateDisplay.AppendLine("</div>");
                htmlConvertor.AddHtml(approachPlateDisplay.ToString(), "RoutePlanHtmlPrintout.approachPlates");
            }
            else
            {
                // The placeholder is filled with an empty string so no plate section appears.
                htmlConvertor.AddHtml("", "RoutePlanHtmlPrintout.approachPlates");
            }
        }

		/// <summary>
		/// Emits four sections in a fixed order: airfield headers, airfield rows, leg headers, and
		/// leg rows; the leg rows include the totals panel.
		/// </summary>
		public string ToHtml(HtmlConvertor convertor)
		{
			StringBuilder output = new StringBuilder();

            output.AppendLine("<div><div id=\"airfieldInfoTitles\">");
            output.AppendLine(convertor.GenerateForControl(_airfieldInfoTitlePanel));
            output.AppendLine("</div></div>");

            output.AppendLine("<div><div id=\"airfieldFlowLayout\">");
            output.AppendLine(convertor.GenerateForControl(_airfieldInfoFlowLayoutPanel));
            output.AppendLine("</div></div>");

			output.AppendLine("<div><div id=\"legsTitles\">");
			output.AppendLine(convertor.GenerateForControl(_legsTitlesPanel));
			output.AppendLine("</div></div>");

			output.AppendLine("<div><div id=\"legsFlowLayout\">");
			output.AppendLine(convertor.GenerateForControl(_legsFlowLayoutPanel));
			output.AppendLine("</div></div>");

			return output.ToString();
		}

		/// <summary>
		/// Wired to both ValueChanged and Leave of the taxi and reserve fields, so the plan and the
		/// totals update on every edit and again on focus loss.
		/// </summary>
		private void FuelBurn_Leave(object sender, EventArgs e)
		{
			_routePlan.FuelForReserve = _txtReserveFuel.Value;
			_routePlan.FuelForTaxi = _txtTaxiFuel.Value;
			PopulateFuelBurn();
		}

		/// <summary>
		/// Keeps the plan title in step with the title box as the user types.
		/// </summary>
		private void _txtTitle_TextChanged(object sender, EventArgs e)
		{
			_routePlan.Title = _txtTitle.Text;
		}
	}
}
