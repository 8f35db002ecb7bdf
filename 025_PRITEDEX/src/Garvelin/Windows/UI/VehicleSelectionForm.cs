using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Desktop.UI;
using Garvelin.RoutePlan;

namespace Garvelin.Windows.UI
{
    /// <summary>
    /// Chooses the active vehicle among the user's vehicles, or adds one; OK makes it active and
    /// redraws the map with it.
    /// </summary>
    public class VehicleSelectionForm : Form
    {
        private readonly MapTab _mapTab;
        private readonly VehicleManager _vehicleManager;
        private readonly ListBox _vehicles;

        public VehicleSelectionForm(MapTab mapTab, VehicleManager vehicleManager)
        {
            _mapTab = mapTab;
            _vehicleManager = vehicleManager;

            Text = "Vehicle Setup";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 260);

            _vehicles = new ListBox { Bounds = new Rectangle(10, 10, 280, 206), IntegralHeight = false, DisplayMember = "Name" };
            foreach (var vehicle in vehicleManager.Vehicles)
            {
                _vehicles.Items.Add(vehicle);
            }
            _vehicles.SelectedItem = vehicleManager.ActiveVehicle;
            var add = new Button { Name = "_btnAdd", Text = "Add...", Bounds = new Rectangle(10, 226, 75, 26) };
            add.Click += (s, e) => AddVehicle();
            var ok = new Button { Text = "OK", Bounds = new Rectangle(132, 226, 75, 26) };
            ok.Click += (s, e) => Select();
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, 226, 75, 26) };
            Controls.AddRange(new Control[] { _vehicles, add, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// A new vehicle of the active one's type, set up from that type's defaults, is added and
        /// selected.
        /// </summary>
        private void AddVehicle()
        {
            var vehicle = _vehicleManager.ActiveVehicle is Aircraft ? (Vehicle)Aircraft.CreateDefaultVehicle() : GroundVehicle.CreateDefaultVehicle();
            using (var form = new VehicleSetupForm(_vehicleManager, vehicle))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                    _vehicles.SelectedIndex = _vehicles.Items.Add(vehicle);
            }
        }

        private new void Select()
        {
            var vehicle = _vehicles.SelectedItem as Vehicle;
            if (vehicle == null)
            {
                return;
            }

            // The engine's set-up is not run again (it would add every layer a second time):
            // the map keeps drawing with the vehicle the engine holds.
            _vehicleManager.ActiveVehicle = vehicle;
            _mapTab.Map.MapEngine.CurrentVehicle = vehicle;
            VehicleImageManager.Shared.Vehicle = vehicle;
            _mapTab.AircraftDynamicLayerPainter.LoadAircraftImage();
            _mapTab.ReloadMap();
            DialogResult = DialogResult.OK;
        }
    }
}
