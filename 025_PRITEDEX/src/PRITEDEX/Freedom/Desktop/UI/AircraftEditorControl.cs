/*
 * Edits one Aircraft through a two-tab form. The Aircraft setter stores the object and calls
 * Populate, which copies its fields into the entry controls, fills the speed-unit and fuel-type
 * lists, binds the lever-arm grid and draws the weight-and-balance graph. Save does the reverse:
 * it writes every control back onto the same Aircraft instance and passes it to
 * AircraftManager.SaveAircraft, and the Save button then raises Saved. The private
 * WeightBalanceArmEdit class turns unit-bearing lever arms into plain numbers in the current unit
 * settings for the grid, and back again. Populate, and any Save after it, need the Aircraft to
 * have been set first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Desktop.Controls;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public partial class AircraftEditorControl : UserControl
    {
        /// <summary>
        /// The aircraft being edited. Populate and Save dereference it with no null check, and Save
        /// changes this same instance in place.
        /// </summary>
        private Aircraft _aircraft;

        /// <summary>
        /// Raised by the Save button after Save has written and stored the aircraft; calling Save
        /// directly does not raise it.
        /// </summary>
        public event EventHandler<AircraftEventArgs> Saved;

        /// <summary>
        /// Initializes a new instance of the <see cref="AircraftEditorControl"/> class.
        /// </summary>
        public AircraftEditorControl()
        {
            // Must run first, because it creates every control that SetUnitsLabels writes to.
            InitializeComponent();

            SetUnitsLabels();
        }

        /// <summary>
        /// Replaces the designer's fixed units and captions with the current unit settings and
        /// vocabulary. It runs only from the constructor, so unit changes made later do not reach
        /// an existing instance. Weight fields take LeverArmWeightUnit and distance fields take
        /// LeverArmLengthUnit, the same settings Populate and Save pass for the lever-arm grid.
        /// </summary>
        private void SetUnitsLabels()
        {
            UnitSettings unitSettings = UnitSettings.Current;
            VocabularyService vocabulary = VocabularyService.Instance;
            _lblRateOfClimbUnit.Text = vocabulary.GetEnumText(unitSettings.RateOfClimbUnit, true);

            _txtEmptyCofG.Units = unitSettings.LeverArmLengthUnit;
            _txtFuelArm.Units = unitSettings.LeverArmLengthUnit;
            _txtRateOfClimb.Units = unitSettings.RateOfClimbUnit;
            _txtLowestCentreOfGravityAtMaxWeight.Units = unitSettings.LeverArmLengthUnit;
            _txtCentreOfGravityMin.Units = unitSettings.LeverArmLengthUnit;
            _txtCentreOfGravityMax.Units = unitSettings.LeverArmLengthUnit;
            _txtMaxTakeoffWeight.Units = unitSettings.LeverArmWeightUnit;
            _txtMaxWeightAtLowestCentreOfGravity.Units = unitSettings.LeverArmWeightUnit;
            _txtEmptyWeight.Units = unitSettings.LeverArmWeightUnit;

            // Assign translated strings to controls.
            _btnSave.Text = vocabulary.GetText("AircraftEditorControl._btnSave");
            _btnMakeFavouriteAircraft.Text = vocabulary.GetText("AircraftEditorControl._btnMakeFavouriteAircraft");
            _pictureGroupBox.Text = vocabulary.GetText("AircraftEditorControl._pictureGroupBox");
            _lblClimbFuelConsumption.Text = vocabulary.GetText("AircraftEditorControl._lblClimbFuelConsumption");
            _lblCruiseFuelConsumption.Text = vocabulary.GetText("AircraftEditorControl._lblCruiseFuelConsumption");
            _lblCentreOfGravityMax.Text = vocabulary.GetText("AircraftEditorControl._lblCentreOfGravityMax");
            _lblCentreOfGravityMin.Text = vocabulary.GetText("AircraftEditorControl._lblCentreOfGravityMin");
            _lblMaxWeightAtLowestCentreOfGravity.Text = vocabulary.GetText("AircraftEditorControl._lblMaxWeightAtLowestCentreOfGravity");
            _lblLowestCentreOfGravityAtMaxWeight.Text = vocabulary.GetText("AircraftEditorControl._lblLowestCentreOfGravityAtMaxWeight");
            _aircraftInfoTabPage.Text = vocabulary.GetText("AircraftEditorControl._aircraftInfoTabPage");
            _weightAndBalanceTabPage.Text = vocabulary.GetText("AircraftEditorControl._weightAndBalanceTabPage");
            _btnBrowseForAircraftImage.Text = vocabulary.GetText("AircraftEditorControl._btnBrowseForAircraftImage");
            _weightsGroupBox.Text = vocabulary.GetText("AircraftEditorControl._weightsGroupBox");
            _fuelGroupBox.Text = vocabulary.GetText("AircraftEditorControl._fuelGroupBox");
        }

        /// <summary>
        /// Handles the Click event of the _btnSave control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void _btnSave_Click(object sender, EventArgs e)
        {
            // Save runs before the event, so subscribers receive the aircraft already updated and
            // stored.
            Save();

            if (Saved != null)
            {
                Saved(this, new AircraftEventArgs(_aircraft));
            }
        }

        /// <summary>
        /// Handles the Click event of the _btnBrowseForAircraftImage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void _btnBrowseForAircraftImage_Click(object sender, EventArgs e)
        {
            // The filter has one entry with a translated label whose patterns allow JPEG, BMP, PNG
            // and GIF files.
            OpenFileDialog openFileDialog = new OpenFileDialog { Multiselect = false, Filter = VocabularyService.Instance.GetText("AircraftEditorControl.ImageFiles") + "|*.jpg;*.bmp;*.png;*.gif" };
            
            DialogResult result = openFileDialog.ShowDialog();
            
            if (result == DialogResult.OK)
            {
                try
                {
                    // Handle very large images, to save resources.  Resize width to 1024 or less.
                    var image = (Bitmap)Bitmap.FromFile(openFileDialog.FileName);
                    // Only images wider than 1024 pixels are scaled; narrower ones are shown at
                    // their loaded size, whatever their height.
                    if (image.Width > 1024)
                    {
                        // Limit image size to 1024x1024.
                        int height = (int)(1024f / image.Width * image.Height);
                        // The height keeps the aspect ratio for a 1024-wide result: a 2048x1536
                        // image gives 1024 / 2048 * 1536 = 768. A height above 1024 (2000x4000
                        // gives 2048) or below 1 (100000x50 gives 0 after truncation) is replaced
                        // by 1024.
                        if (height > 1024 || height < 1)
                        {
                            height = 1024;
                        }

                        // GetThumbnailImage takes an abort callback, here one that never aborts,
                        // and a callback data pointer that must be IntPtr.Zero.
                        image = (Bitmap)image.GetThumbnailImage(1024, height, () => false, IntPtr.Zero);
                    }

                    // The image only goes into the picture box here; it reaches the aircraft when
                    // Save encodes it.
                    _aircraftImagePictureBox.Image = image;
                }
                catch (Exception ex)
                {
                    // Any load or resize failure is logged and reported by message key, and the
                    // previous picture stays in place.
                    Garvelin.Common.Logging.Instance.LogError("Error generating aircraft image thumbnail.", ex);

                    GarvelinMessageBox.Show(ParentForm, "AircraftEditorControl.ErrorOpeningImage", MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// Populates the controls with the info of the aircraft.
        /// </summary>
        public void Populate()
        {
            // Dereferences _aircraft at once, so the Aircraft property must hold an aircraft
            // before this runs.
            _txtManufacturer.Text = _aircraft.Manufacturer;

            _txtModel.Text = _aircraft.Model;
            _txtRegistration.Text = _aircraft.Registration;
            _txtYear.Text = _aircraft.Year.ToString();
            _txtRateOfClimb.Value = _aircraft.BestClimbRate;

            // The list is refilled before SelectedItem is set, because a drop-down list selects
            // only a value already among its items. Clearing first keeps repeated Populate calls
            // from duplicating entries.
            PopulateSpeedUnitsComboBox();

            _cmbSpeedUnits.SelectedItem = _aircraft.SpeedUnits;
            // Speeds are shown as whole numbers in the aircraft's own speed unit, matching Save,
            // which parses them back with int.TryParse into that unit.
            _txtCruiseSpeed.Text = _aircraft.CruiseSpeed.GetValue(_aircraft.SpeedUnits).ToString("0");
            _txtBestClimbSpeed.Text = _aircraft.BestClimbSpeed.GetValue(_aircraft.SpeedUnits).ToString("0");
            _txtSpeedNeverExceed.Text = _aircraft.NeverExeedSpeed.GetValue(_aircraft.SpeedUnits).ToString("0");

            _txtMaxTakeoffWeight.Value = _aircraft.MaximumTakeoffWeight;
            _txtEmptyWeight.Value = _aircraft.EmptyWeight;

            _txtEmptyCofG.Value = _aircraft.EmptyCentreOfGravity;
            _txtMaxWeightAtLowestCentreOfGravity.Value = _aircraft.MaxWeightAtMinCentreOfGravity;
            _txtCentreOfGravityMax.Value = _aircraft.CentreOfGravityMax;
            _txtCentreOfGravityMin.Value = _aircraft.CentreOfGravityMin;
            _txtLowestCentreOfGravityAtMaxWeight.Value = _aircraft.LowestCentreOfGravityAtMaxWeight;

            // The fuel list is refilled before its selection is set, for the same reason as the
            // speed units.
            PopulateFuelUnitsComboBox();

            _cmbFuelType.SelectedItem = _aircraft.FuelType;
            _txtFuelArm.Value = _aircraft.FuelArm;
            _txtClimbFuelConsumption.Value = _aircraft.ClimbHourlyFuelBurn;
            _txtCruiseFuelConsumption.Value = _aircraft.CruiseHourlyFuelBurn;
            _txtMaximumFuel.Value = _aircraft.MaximumFuel;

            // Image is read only when ImageBytes exists; otherwise the picture box is cleared.
            _aircraftImagePictureBox.Image = _aircraft.ImageBytes != null ? _aircraft.Image : null;
            // The grid binds to a new BindingList of editable copies in the current lever-arm
            // units. Save and the add and delete buttons rely on DataSource being this BindingList
            // type.
            _weightBalanceLeverArmsDataGridView.DataSource = WeightBalanceArmEdit.FromWeightBalanceArms(_aircraft.WeightBalanceArms, UnitSettings.Current.LeverArmLengthUnit, UnitSettings.Current.LeverArmWeightUnit);

            // Draws the graph from the control values just set, so it matches the loaded aircraft.
            PopulateWeightBalanceGraph();

            // Show the "make favourite" option only if this is not currently the favourite aircraft.
            _btnMakeFavouriteAircraft.Visible = DesktopSettings.Current.FavouriteAircraftRegistration != _txtRegistration.Text;
        }

        /// <summary>
        /// Lists the SpeedUnit values other than those whose enum field yields an
        /// ExcludeOptionAttribute. Names of excluded fields are gathered by reflection first, and
        /// each enum value is then kept only if its ToString name is not among them.
        /// </summary>
        private void PopulateSpeedUnitsComboBox()
        {
            _cmbSpeedUnits.Items.Clear();
            var excludedOptions = new List<string>();

            // Find excluded speed units for the combo box options list.
            foreach (var field in typeof (SpeedUnit).GetFields())
            {
                var excludeAttribute = (ExcludeOptionAttribute)field.GetCustomAttributes(typeof(ExcludeOptionAttribute), true).First();

                if (excludeAttribute != null)
                {
                    excludedOptions.Add(field.Name);
                }
            }

            // Add all non-excluded speed units to combo box.
            foreach (var speedUnit in Enum.GetValues(typeof(SpeedUnit)))
            {
                // Matching is by name, since an enum value's ToString gives its field name.
                if (!excludedOptions.Contains(speedUnit.ToString()))
                {
                    _cmbSpeedUnits.Items.Add(speedUnit);
                }
            }
        }

        /// <summary>
        /// Applies the same reflection filter as PopulateSpeedUnitsComboBox to FuelType, for the
        /// fuel combo box.
        /// </summary>
        private void PopulateFuelUnitsComboBox()
        {
            _cmbFuelType.Items.Clear();
            var excludedOptions = new List<string>();

            // Find excluded fuel types from combo box options list.
            foreach (FieldInfo field in typeof(FuelType).GetFields())
            {
                var excludeAttribute = (ExcludeOptionAttribute)field.GetCustomAttributes(typeof(ExcludeOptionAttribute), true).First();

                if (excludeAttribute != null)
                {
                    excludedOptions.Add(field.Name);
                }
            }

            // Add all non-excluded fuel types to combo box.
            foreach (FuelType fuelType in Enum.GetValues(typeof(FuelType)))
            {
                if (!excludedOptions.Contains(fuelType.ToString()))
                {
                    _cmbFuelType.Items.Add(fuelType);
                }
            }
        }

        /// <summary>
        /// Saves the info contained in all of the controls to the aircraft.
        /// </summary>
        public void Save()
        {
            // Text boxes copy as typed and entry controls copy their Value directly; only the year
            // and the three speeds below are parsed.
            _aircraft.Manufacturer = _txtManufacturer.Text;
            _aircraft.MaximumTakeoffWeight = _txtMaxTakeoffWeight.Value;
            _aircraft.CentreOfGravityMax = _txtCentreOfGravityMax.Value;
            _aircraft.CentreOfGravityMin = _txtCentreOfGravityMin.Value;
            _aircraft.MaxWeightAtMinCentreOfGravity = _txtMaxWeightAtLowestCentreOfGravity.Value;
            _aircraft.EmptyWeight = _txtEmptyWeight.Value;
            _aircraft.EmptyCentreOfGravity = _txtEmptyCofG.Value;
            _aircraft.LowestCentreOfGravityAtMaxWeight = _txtLowestCentreOfGravityAtMaxWeight.Value;
            _aircraft.Model = _txtModel.Text;
            _aircraft.Registration = _txtRegistration.Text;

            int parsedValue;
            // Year changes only if the text parses as an int; otherwise the aircraft keeps its
            // previous year and no error is shown.
            if (int.TryParse(_txtYear.Text, out parsedValue))
            {
                _aircraft.Year = parsedValue;
            }

            // With no picture, ImageBytes is left as it was rather than cleared.
            if (_aircraftImagePictureBox.Image != null)
            {
                using (var stream = new MemoryStream())
                {
                    // The picture is re-encoded as PNG on every save, whatever format it was
                    // loaded from.
                    _aircraftImagePictureBox.Image.Save(stream, ImageFormat.Png);
                    _aircraft.ImageBytes = stream.GetBuffer();
                }
            }

            // Converts the grid rows back using the current unit settings; the cast needs Populate
            // to have bound a BindingList to the grid.
            _aircraft.WeightBalanceArms = WeightBalanceArmEdit.ToWeightBalanceArms((BindingList<WeightBalanceArmEdit>)_weightBalanceLeverArmsDataGridView.DataSource, UnitSettings.Current.LeverArmLengthUnit, UnitSettings.Current.LeverArmWeightUnit);

            _aircraft.BestClimbRate = _txtRateOfClimb.Value;
            // The unit is stored before the speeds below, so each new Speed uses the selected
            // unit. Unboxing needs the combo box to have a selection.
            _aircraft.SpeedUnits = (SpeedUnit)_cmbSpeedUnits.SelectedItem;

            // Each speed is updated only when its text parses as an int; a speed that fails to
            // parse keeps its old Speed value, unit included.
            if (int.TryParse(_txtSpeedNeverExceed.Text, out parsedValue))
            {
                _aircraft.NeverExeedSpeed = new Speed(parsedValue, _aircraft.SpeedUnits);
            }

            if (int.TryParse(_txtBestClimbSpeed.Text, out parsedValue))
            {
                _aircraft.BestClimbSpeed = new Speed(parsedValue, _aircraft.SpeedUnits);
            }

            if (int.TryParse(_txtCruiseSpeed.Text, out parsedValue))
            {
                _aircraft.CruiseSpeed = new Speed(parsedValue, _aircraft.SpeedUnits);
            }

            // Like the speed unit, this unboxing needs a selected fuel type.
            _aircraft.FuelType = (FuelType)_cmbFuelType.SelectedItem;
            _aircraft.FuelArm = _txtFuelArm.Value;
            _aircraft.CruiseHourlyFuelBurn = _txtCruiseFuelConsumption.Value;
            _aircraft.ClimbHourlyFuelBurn = _txtClimbFuelConsumption.Value;
            _aircraft.MaximumFuel = _txtMaximumFuel.Value;

            // Stores the updated aircraft; the Saved event is raised afterwards by the button
            // handler, not here.
            AircraftManager.SaveAircraft(_aircraft);
        }

        /// <summary>
        /// Gets or sets the aircraft.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Aircraft Aircraft
        {
            get { return _aircraft; }
            set
            {
                _aircraft = value;
                // Assigning an aircraft refills every control at once, discarding any edits that
                // have not been saved.
                Populate();
            }
        }

        /// <summary>
        /// The designer wires this to ValueChanged on the six weight and CofG limit fields, so the
        /// graph follows edits; empty CofG and fuel arm are not wired.
        /// </summary>
        private void GraphTextField_TextChanged(object sender, EventArgs e)
        {
            PopulateWeightBalanceGraph();
        }

        /// <summary>
        /// Builds a fresh graph-info object from the six limit fields each time. Empty weight
        /// becomes the graph's minimum weight and MTOW its maximum.
        /// </summary>
        private void PopulateWeightBalanceGraph()
        {
            var graphInfo = new WeightAndBalanceGraphInfo();

            graphInfo.CentreOfGravityMax = _txtCentreOfGravityMax.Value;
            graphInfo.CentreOfGravityMin = _txtCentreOfGravityMin.Value;
            graphInfo.CentreOfGravityMinWeightMax = _txtMaxWeightAtLowestCentreOfGravity.Value;
            graphInfo.WeightMin = _txtEmptyWeight.Value;
            graphInfo.WeightMax = _txtMaxTakeoffWeight.Value;
            graphInfo.WeightMaxCentreOfGravityMin = _txtLowestCentreOfGravityAtMaxWeight.Value;

            _weightAndBalanceGraph.GraphInfo = graphInfo;
            // Refresh forces an immediate repaint with the new GraphInfo.
            _weightAndBalanceGraph.Refresh();
        }

        private void _btnAddWeightBalanceLeverArm_Click(object sender, EventArgs e)
        {
            // Does nothing unless the grid is bound to a BindingList, that is, until Populate has
            // run. The new row has a null description, zero numbers and false flags.
            var leverArms = _weightBalanceLeverArmsDataGridView.DataSource as BindingList<WeightBalanceArmEdit>;

            if (leverArms != null)
            {
                leverArms.Add(new WeightBalanceArmEdit());
            }
        }

        private void _btnDeleteWeightBalanceLeverArm_Click(object sender, EventArgs e)
        {
            // Removes only the first entry of SelectedRows. With full-row selection that is a
            // whole row, and removing it from the bound list also removes it from the grid.
            if (_weightBalanceLeverArmsDataGridView.SelectedRows.Count > 0)
            {
                var leverArms = _weightBalanceLeverArmsDataGridView.DataSource as BindingList<WeightBalanceArmEdit>;

                if (leverArms != null)
                {
                    leverArms.RemoveAt(_weightBalanceLeverArmsDataGridView.SelectedRows[0].Index);
                }
            }
        }

        /// <summary>
        /// A flat, grid-editable copy of a WeightBalanceArm: distances and weights become plain
        /// numbers in units the caller gives, and ToWeightBalanceArm rebuilds them in the same
        /// units. Populate and Save both pass the current lever-arm units, so values round-trip
        /// unless the settings change between the two calls.
        /// </summary>
        private class WeightBalanceArmEdit
        {
            public static BindingList<WeightBalanceArmEdit> FromWeightBalanceArms(IList<WeightBalanceArm> weightBalanceArms, DistanceUnit distanceUnit, WeightUnit weightUnit)
            {
                var edits = new BindingList<WeightBalanceArmEdit>();

                // Fills the new list by converting each arm with the unit-taking constructor.
                weightBalanceArms.CopyCollectionToCollection(edits, x => new WeightBalanceArmEdit(x, distanceUnit, weightUnit));

                return edits;
            }

            public static List<WeightBalanceArm> ToWeightBalanceArms(IEnumerable<WeightBalanceArmEdit> edits, DistanceUnit distanceUnit, WeightUnit weightUnit)
            {
                var weightBalanceArms = new List<WeightBalanceArm>();

                edits.CopyCollectionToCollection(weightBalanceArms, x => x.ToWeightBalanceArm(distanceUnit, weightUnit));

                return weightBalanceArms;
            }

            /// <summary>
            /// Used by the add button, and leaves every property at its default.
            /// </summary>
            public WeightBalanceArmEdit()
            {
            }

            public WeightBalanceArmEdit(WeightBalanceArm weightBalanceArm, DistanceUnit distanceUnit, WeightUnit weightUnit)
            {
                Description = weightBalanceArm.Description;
                Arm = weightBalanceArm.Arm.GetValue(distanceUnit);
                DefaultWeight = weightBalanceArm.DefaultWeight.GetValue(weightUnit);
                // ConsumptionPerHour is a Weight, so it is read in the weight unit, like
                // DefaultWeight.
                ConsumptionPerHour = weightBalanceArm.ConsumptionPerHour.GetValue(weightUnit);
                IsVaryingWeight = weightBalanceArm.IsVaryingWeight;
                IsFixedDefaultTakeoffWeight = weightBalanceArm.IsFixedDefaultTakeoffWeight;
            }

            /// <summary>
            /// Each VocabularyDisplayName names the vocabulary key for that property's display
            /// title.
            /// </summary>
            [VocabularyDisplayName("WeightBalanceArmEdit.DescriptionTitle")]
            public string Description { get; set; }

            [VocabularyDisplayName("WeightBalanceArmEdit.ArmTitle")]
            public double Arm { get; set; }

            [VocabularyDisplayName("WeightBalanceArmEdit.DefaultWeightTitle")]
            public float DefaultWeight { get; set; }

            [VocabularyDisplayName("WeightBalanceArmEdit.ConsumptionPerHourTitle")]
            public float ConsumptionPerHour { get; set; }

            [VocabularyDisplayName("WeightBalanceArmEdit.IsVaryingWeightTitle")]
            public bool IsVaryingWeight { get; set; }

            [VocabularyDisplayName("WeightBalanceArmEdit.IsFixedDefaultTakeoffWeightTitle")]
            public bool IsFixedDefaultTakeoffWeight { get; set; }

            public WeightBalanceArm ToWeightBalanceArm(DistanceUnit distanceUnit, WeightUnit weightUnit)
            {
                // Arm is held as a double for the grid and narrowed to float for Distance.
                return new WeightBalanceArm
                {
                    Description = Description,
                    Arm = new Distance((float)Arm, distanceUnit),
                    DefaultWeight = new Weight(DefaultWeight, weightUnit),
                    ConsumptionPerHour = new Weight(ConsumptionPerHour, weightUnit),
                    IsVaryingWeight = IsVaryingWeight,
                    IsFixedDefaultTakeoffWeight = IsFixedDefaultTakeoffWeight
                };
            }
        }

        private void _btnMakeFavouriteAircraft_Click(object sender, EventArgs e)
        {
            // Does nothing when the registration is empty. The registration comes from the text
            // box, so it can differ from the stored aircraft if the form has not been saved.
            if (!string.IsNullOrEmpty(_txtRegistration.Text))
            {
                DesktopSettings.Current.FavouriteAircraftRegistration = _txtRegistration.Text;
                DesktopSettings.Current.Save();

                // Hidden to match Populate's rule, which shows the button only when this
                // registration is not the favourite.
                _btnMakeFavouriteAircraft.Visible = false;
            }
        }
    }
}
