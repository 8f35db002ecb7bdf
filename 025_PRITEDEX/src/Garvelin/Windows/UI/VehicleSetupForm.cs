using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Desktop.UI;
using Garvelin.RoutePlan;

namespace Garvelin.Windows.UI
{
    /// <summary>
    /// Sets up a new vehicle from its type's defaults: its name, cruise speed, hourly fuel, start
    /// fuel and minimum reserve. OK adds it to the user's vehicles.
    /// </summary>
    public class VehicleSetupForm : Form
    {
        private readonly VehicleManager _vehicleManager;
        private readonly Vehicle _vehicle;
        private readonly TextBox _txtName;
        private readonly SpeedEntryControl _txtCruiseSpeed;
        private readonly VolumeEntryControl _txtHourlyFuel;
        private readonly VolumeEntryControl _txtStartFuel;
        private readonly VolumeEntryControl _txtMinReserveFuel;

        public VehicleSetupForm(VehicleManager vehicleManager, Vehicle vehicle)
        {
            _vehicleManager = vehicleManager;
            _vehicle = vehicle;

            Text = "New Vehicle";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 200);

            _txtName = new TextBox { Name = "_txtName", Text = vehicle.Name };
            _txtCruiseSpeed = new SpeedEntryControl { Name = "_txtCruiseSpeed", ShowUnits = true, Value = vehicle.CruiseSpeed };
            _txtHourlyFuel = new VolumeEntryControl { Name = "_txtHourlyFuel", ShowUnits = true, Value = vehicle.HourlyFuel };
            _txtStartFuel = new VolumeEntryControl { Name = "_txtStartFuel", ShowUnits = true, Value = vehicle.StartFuel };
            _txtMinReserveFuel = new VolumeEntryControl { Name = "_txtMinReserveFuel", ShowUnits = true, Value = vehicle.MinReserveFuel };
            AddRow(0, "Name", _txtName);
            AddRow(1, "Cruise speed", _txtCruiseSpeed);
            AddRow(2, "Hourly fuel", _txtHourlyFuel);
            AddRow(3, "Start fuel", _txtStartFuel);
            AddRow(4, "Minimum reserve", _txtMinReserveFuel);

            var ok = new Button { Name = "_btnOK", Text = "OK", Bounds = new Rectangle(132, 166, 75, 26) };
            ok.Click += (s, e) => Add();
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, 166, 75, 26) };
            Controls.AddRange(new Control[] { ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void AddRow(int row, string label, Control field)
        {
            Controls.Add(new Label { Text = label, Bounds = new Rectangle(10, 13 + row * 30, 110, 20) });
            field.Bounds = new Rectangle(130, 10 + row * 30, 160, 20);
            Controls.Add(field);
        }

        private void Add()
        {
            _vehicle.Name = _txtName.Text;
            _vehicle.CruiseSpeed = _txtCruiseSpeed.Value;
            _vehicle.HourlyFuel = _txtHourlyFuel.Value;
            _vehicle.StartFuel = _txtStartFuel.Value;
            _vehicle.MinReserveFuel = _txtMinReserveFuel.Value;
            _vehicleManager.AddVehicle(_vehicle);
            DialogResult = DialogResult.OK;
        }
    }
}
