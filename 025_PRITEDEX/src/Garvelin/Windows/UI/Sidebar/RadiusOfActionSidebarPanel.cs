/*
 * Edits the range planning settings held by the map's RangePlanningMapExtension, which the
 * Extension property looks up on every use. The range and hover time boxes feed Apply(), which
 * copies them into the extension, computes the radius of action with the active vehicle's cruise
 * speed, shows it and redraws the vector image. SetBase takes the first item
 * PointInformationService finds within 20 NM of the map centre as the base. When the map engine
 * finishes setup, the boxes are loaded from the extension. Every action returns early, or does
 * nothing, while the extension is missing.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Garvelin.Components.Common;
using Garvelin.RoutePlan;
using Garvelin.Windows.UI.PointsOfInterest;
using Garvelin.Windows.UI.RangePlanning;
using PRITEDEX.Freedom.Desktop.UI.UserControls;

namespace Garvelin.Windows.UI.Sidebar
{
    /// <summary>
    /// The range planning inputs: the base (the airfield, navaid or point of interest nearest the
    /// map's centre), the range and hover time of the vehicle, and a destination; the map draws
    /// the range and the radius of action around the base, and shows whether the destination is
    /// within reach.
    /// </summary>
    public class RadiusOfActionSidebarPanel : UserControl
    {
        /// <summary>
        /// This is the search radius around the map centre that SetBase uses when looking for a
        /// base.
        /// </summary>
        private static readonly Distance BaseSearchDistance = new Distance(20, DistanceUnit.NauticalMiles);

        private readonly Map _map;
        private readonly VehicleManager _vehicleManager;
        private readonly Label _base;
        private readonly NumericUpDown _range;
        private readonly NumericUpDown _hoverTime;
        private readonly Label _radiusOfAction;

        public RadiusOfActionSidebarPanel(Map map, VehicleManager vehicleManager)
        {
            _map = map;
            _vehicleManager = vehicleManager;
            MinimumSize = new Size(250, 150);

            _base = new Label { Text = "No base", Bounds = new Rectangle(6, 8, 160, 18), AutoEllipsis = true };
            var setBase = new Button { Text = "Set base", Bounds = new Rectangle(168, 4, 80, 24) };
            setBase.Click += (s, e) => SetBase();
            Controls.Add(new Label { Text = "Range (NM)", Bounds = new Rectangle(6, 38, 100, 18) });
            // The limits are the NumericUpDown defaults except for these maxima, so the minimum is
            // 0 and only whole numbers are accepted.
            _range = new NumericUpDown { Maximum = 10000, Bounds = new Rectangle(168, 36, 80, 20) };
            Controls.Add(new Label { Text = "Hover time (min)", Bounds = new Rectangle(6, 64, 120, 18) });
            _hoverTime = new NumericUpDown { Maximum = 1440, Bounds = new Rectangle(168, 62, 80, 20) };
            _radiusOfAction = new Label { Bounds = new Rectangle(6, 92, 240, 18) };
            var setDestination = new Button { Text = "Destination at map centre", Bounds = new Rectangle(6, 116, 242, 24) };
            setDestination.Click += (s, e) =>
            {
                // When the extension is missing, no destination is set, but the vector image is
                // still redrawn.
                Extension?.SetDestination(_map.CenterLocation);
                _map.MapEngine.RedrawVectorImage();
            };
            Controls.AddRange(new Control[] { _base, setBase, _range, _hoverTime, _radiusOfAction, setDestination });

            _map.MapEngine.SetupComplete += (s, e) =>
            {
                if (Extension != null)
                {
                    // Stored values above a box's maximum are clamped to it; for example, a stored
                    // range of 12000 shows as 10000.
                    _range.Value = Math.Min(_range.Maximum, (decimal)Extension.Range);
                    _hoverTime.Value = Math.Min(_hoverTime.Maximum, Extension.HoverTime);
                }
            };
            _range.ValueChanged += (s, e) => Apply();
            _hoverTime.ValueChanged += (s, e) => Apply();
            // A change of the active vehicle (its cruise speed) changes the radius at once.
            _vehicleManager.VehiclesChanged += (s, e) => Apply();
        }

        public OutlookPanel OutlookPanel { get; set; }

        private RangePlanningMapExtension Extension
        {
            // This returns null when the engine has no range planning extension, so each caller
            // checks the result first.
            get { return _map.MapEngine.GetMapExtension<RangePlanningMapExtension>(); }
        }

        private void SetBase()
        {
            var extension = Extension;
            if (extension == null)
            {
                return;
            }

            var poiManager = _map.MapEngine.GetMapExtension<PointOfInterestMapExtension>()?.PointOfInterestManager;
            // Only the first item the service returns is used, and poiManager is null when the map
            // has no point-of-interest extension.
            var nearest = PointInformationService.GetInformationAtLocation(_map.CenterLocation, BaseSearchDistance, poiManager).Items.FirstOrDefault();
            // Nothing within 20 NM of the centre leaves the base and its label unchanged.
            if (nearest == null)
            {
                MessageBox.Show(this, "There is no airfield, navaid or point of interest near the centre of the map.", "Radius of Action");
                return;
            }

            extension.SetBaseLocation(nearest);
            _base.Text = nearest.Name;
            // Apply recalculates the radius and redraws the map for the new base.
            Apply();
        }

        private void Apply()
        {
            var extension = Extension;
            if (extension == null)
            {
                return;
            }

            // Range is stored as a float and hover time as an int; both are whole numbers because
            // the boxes have no decimal places.
            extension.Range = (float)_range.Value;
            extension.HoverTime = (int)_hoverTime.Value;
            var vehicle = _vehicleManager.ActiveVehicle;
            // With no active vehicle, Speed.Zero is passed as the cruise speed.
            float radius = RangePlanningPainter.RadiusOfAction(extension.Range, extension.HoverTime, vehicle != null ? vehicle.CruiseSpeed : Speed.Zero);
            // The radius is shown with one decimal place, so 123.46 is shown as "123.5 NM".
            _radiusOfAction.Text = string.Format("Radius of action: {0:0.0} NM", radius);
            _map.MapEngine.RedrawVectorImage();
        }
    }
}
