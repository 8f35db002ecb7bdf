/*
 * Drives the route planner shared by the main window's route planner tab, and the weight and
 * balance tab's graph, with a saved test aircraft. It covers a two-leg plan flown into a headwind,
 * a leg inserted after the first, the aircraft list following the opened plan, the aircraft
 * editor's fuel box in litres, and take-off and landing weight and centre of gravity. The
 * constructor points the aircraft, local user data and user data directories at the fixture's
 * folder, fixes the units that the displayed texts depend on and builds the main form; Dispose
 * releases that form and restores the three directories. Expected figures follow from the aircraft
 * SavedAircraft makes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Garvelin.Components.Common;
using Garvelin.MissionControl.Tests.DataAccess;
using PRITEDEX.Freedom.Desktop.UI;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.RoutePlanning;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.DesktopUI
{
    /// <summary>
    /// The route planner and the weight and balance sheet as the main window has them: the shared
    /// planner of the route planner tab and the sheet of the weight and balance tab. In the data
    /// stores' collection: opening a plan reads the airfields, whose reader keeps the data folder
    /// it first opens.
    /// </summary>
    [Collection(DataStoreCollection.Name)]
    public class RoutePlannerTests : IDisposable
    {
        /// <summary>
        /// Captured before the constructor replaces them, for Dispose to restore.
        /// </summary>
        private readonly string _localUserData = SystemSettings.Current.LocalUserDataDirectory;
        private readonly string _userData = SystemSettings.Current.UserDataDirectory;
        private readonly string _aircraft = SystemSettings.Current.AircraftDirectoryPath;
        /// <summary>
        /// Built for each test; the tests reach the planner through
        /// RoutePlannerTab.RoutePlannerControl rather than through this field.
        /// </summary>
        private readonly GarvelinMainForm _mainForm;

        public RoutePlannerTests(DataStoreFixture store)
        {
            SystemSettings.Current.AircraftDirectoryPath = Path.Combine(store.Folder, "Aircraft");
            SystemSettings.Current.LocalUserDataDirectory = Path.Combine(store.Folder, "Local");
            SystemSettings.Current.UserDataDirectory = Path.Combine(store.Folder, "User");
            // the active route is kept in the document library's folders
            ClientContext.Ensure();
            // Fixed units so the expected strings and figures below, in nautical miles, knots,
            // centimetres and kilograms, match what the controls show.
            UnitSettings.Current.DistanceUnit = DistanceUnit.NauticalMiles;
            UnitSettings.Current.AirspeedUnit = SpeedUnit.Knots;
            UnitSettings.Current.LeverArmLengthUnit = DistanceUnit.Centimetres;
            UnitSettings.Current.LeverArmWeightUnit = WeightUnit.Kilograms;
            _mainForm = new GarvelinMainForm();
        }

        public void Dispose()
        {
            ClientContext.DisposeMainForm(_mainForm);
            SystemSettings.Current.LocalUserDataDirectory = _localUserData;
            SystemSettings.Current.UserDataDirectory = _userData;
            SystemSettings.Current.AircraftDirectoryPath = _aircraft;
        }

        /// <summary>
        /// Builds the fixed test aircraft, saves it through AircraftManager and returns it: 120
        /// knots cruise, 30 litres an hour, empty 600 kg at 100 cm, fuel at 110 cm and one 100 kg
        /// front-seat station at 120 cm.
        /// </summary>
        private static Aircraft SavedAircraft(string registration)
        {
            var aircraft = new Aircraft
            {
                Registration = registration,
                CruiseSpeed = new Speed(120, SpeedUnit.Knots),
                CruiseHourlyFuelBurn = new Volume(30, VolumeUnit.Litres),
                FuelType = FuelType.Avtur,
                FuelArm = new Distance(110, DistanceUnit.Centimetres),
                EmptyWeight = new Weight(600, WeightUnit.Kilograms),
                EmptyCentreOfGravity = new Distance(100, DistanceUnit.Centimetres),
                MaximumTakeoffWeight = new Weight(900, WeightUnit.Kilograms),
                WeightBalanceArms = new List<WeightBalanceArm>
                {
                    new WeightBalanceArm { Description = "Front seats", Arm = new Distance(120, DistanceUnit.Centimetres), DefaultWeight = new Weight(100, WeightUnit.Kilograms) }
                }
            };
            AircraftManager.SaveAircraft(aircraft);
            return aircraft;
        }

        /// <summary>
        /// Yields every descendant control, depth first, each before its own children.
        /// </summary>
        private static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (var grandChild in AllControls(child))
                    yield return grandChild;
            }
        }

        /// <summary>
        /// Returns the named control's displayed text, reading it through a unit entry control's
        /// own type when the control is one, so a Text declared there is used in place of
        /// Control.Text.
        /// </summary>
        private static string TextOf(Control parent, string name)
        {
            var control = AllControls(parent).First(c => c.Name == name);
            return control is UnitEntryControl<DistanceUnit> distance ? distance.Text
                : control is UnitEntryControl<SpeedUnit> speed ? speed.Text
                : control is UnitEntryControl<VolumeUnit> volume ? volume.Text
                : control.Text;
        }

        [Fact]
        public void APlanFromATwoLegRouteTotalsItsLegsFlownIntoTheWind()
        {
            var aircraft = SavedAircraft("G-PLAN");
            // Selected before the plan is made, and the assertions expect the plan to use this
            // aircraft's speed and fuel burn.
            AircraftManager.SelectedAircraft = aircraft;
            var route = new Route { Name = "North" };
            // All three waypoints share longitude -3 and rise in latitude, so both legs track
            // north, straight into the north wind set below.
            route.Add(new Waypoint(56.0, -3.0, Distance.Zero) { Name = "Perth" });
            route.Add(new Waypoint(56.5, -3.0, new Distance(2000, DistanceUnit.Feet)) { Name = "Glen" });
            route.Add(new Waypoint(57.0, -3.0, new Distance(3000, DistanceUnit.Feet)) { Name = "Braemar" });

            var plan = RoutePlanManager.RoutePlanFromRoute(route);
            foreach (var leg in plan.Legs)
                leg.WindVelocity = new WindVelocity(Bearing.North, new Speed(20, SpeedUnit.Knots));
            var planner = RoutePlannerTab.RoutePlannerControl;
            planner.OpenRoutePlan(plan);

            // 120 knots into a 20 knot headwind on a northerly track: 100 knots over the ground.
            Assert.Equal(new[] { "Perth-Glen", "Glen-Braemar" }, plan.Legs.Select(l => l.From + "-" + l.To));
            Assert.All(plan.Legs, l => Assert.Equal(100, l.GroundSpeed.Knots, 1));
            // The expected distance sums the two waypoint separations from CalculationService in
            // nautical miles; at 100 knots the time in hours is that distance over 100, so 60 nm
            // would give 0.6 h, shown as 00:36.
            var miles = (CalculationService.DistanceBetween(route[0], route[1]) + CalculationService.DistanceBetween(route[1], route[2])).GetValue(DistanceUnit.NauticalMiles);
            var time = TimeSpan.FromHours(miles / 100);
            Assert.Equal(miles.ToString("0.#"), TextOf(planner, "_txtTotalDistance"));
            // Whole hours come from truncating TotalHours, minutes from the remainder, each as two
            // digits.
            Assert.Equal($"{(int)time.TotalHours:00}:{time.Minutes:00}", TextOf(planner, "_lblTotalTimeHours"));
            Assert.Equal("100", TextOf(planner, "_txtAverageGroundSpeed"));
            // Fuel is 30 litres an hour over that time, to two decimal places.
            Assert.Equal(30 * time.TotalHours, planner.RoutePlan.CalculateFuelBurnVolume().Litres, 2);
            // Opening the plan is expected to make this route RouteManager's active route.
            Assert.Same(route, Garvelin.RoutePlan.RouteManager.Instance.ActiveRoute);
        }

        [Fact]
        public void ALegAddedBelowTheFirstIsSecondInThePlanAsInTheEditor()
        {
            var plan = new PRITEDEX.Freedom.RoutePlanning.RoutePlan { Title = "Legs", Aircraft = SavedAircraft("G-LEGS") };
            plan.AirfieldInformation.Add(new RoutePlanAirfieldInformation());
            plan.Legs.Add(new RoutePlanLeg { From = "A", To = "B", Distance = new Distance(20, DistanceUnit.NauticalMiles) });
            plan.Legs.Add(new RoutePlanLeg { From = "B", To = "C", Distance = new Distance(30, DistanceUnit.NauticalMiles) });
            var planner = RoutePlannerTab.RoutePlannerControl;
            planner.OpenRoutePlan(plan);

            // what the first leg's "+" (add below) button does
            planner.AddLeg(planner.LegEditors[0].LegIndex);

            // Inserting after index 0 puts the new leg at index 1, so the former second leg, from
            // B, moves to index 2.
            Assert.Equal(3, plan.Legs.Count);
            // The editors must hold the same leg objects in the same order as the plan.
            Assert.Equal(planner.LegEditors.Select(e => e.Leg), plan.Legs);
            Assert.Equal("A", plan.Legs[0].From);
            Assert.Equal("B", plan.Legs[2].From);
        }

        [Fact]
        public void TheAircraftListShowsTheAircraftOfTheOpenedPlan()
        {
            var aircraft = SavedAircraft("G-LIST");
            var planner = RoutePlannerTab.RoutePlannerControl;

            planner.OpenRoutePlan(new PRITEDEX.Freedom.RoutePlanning.RoutePlan { Title = "List", Aircraft = aircraft });

            // The planner is expected to hold exactly one aircraft list.
            var list = AllControls(planner).OfType<AircraftSelectionComboBox>().Single();
            Assert.Equal("G-LIST", list.SelectedAircraft.Registration);
            // Both the selected object and the text shown for it must carry the registration.
            Assert.Equal("G-LIST", list.GetItemText(list.SelectedItem));
        }

        [Fact]
        public void TheAircraftEditorsFuelBoxesAreInLitresAsLabelled()
        {
            var aircraft = SavedAircraft("G-FUEL");
            // The editor is disposed at the end of the block, after Save has stored the change.
            using (var editor = new AircraftEditorControl { Aircraft = aircraft })
            {
                var cruise = (VolumeEntryControl)AllControls(editor).First(c => c.Name == "_txtCruiseFuelConsumption");
                // The stored 30 litres an hour is shown unconverted.
                Assert.Equal(30, float.Parse(cruise.Text), 3);

                cruise.Text = "45";
                editor.Save();
            }

            // Re-read by registration from the aircraft store, so the 45 typed must have been
            // saved as litres.
            Assert.Equal(45, AircraftManager.AircraftFromRegistration("G-FUEL").CruiseHourlyFuelBurn.Litres, 3);
        }

        [Fact]
        public void TheWeightAndBalanceSheetGivesTakeOffAndLandingWeightAndCentreOfGravityForTheRouteTime()
        {
            var aircraft = SavedAircraft("G-WAND");
            // The tab is made on its own, yet its graph is expected to follow the plan opened in
            // the shared planner.
            using (var tab = new WeightAndBalanceTab())
            {
                // One hour at 120 knots, 30 litres an hour, with 10 litres reserve.
                var plan = new PRITEDEX.Freedom.RoutePlanning.RoutePlan { Title = "Hour", Aircraft = aircraft, FuelForReserve = new Volume(10, VolumeUnit.Litres) };
                plan.AirfieldInformation.Add(new RoutePlanAirfieldInformation());
                plan.Legs.Add(new RoutePlanLeg { From = "A", To = "B", Distance = new Distance(120, DistanceUnit.NauticalMiles) });
                RoutePlannerTab.RoutePlannerControl.OpenRoutePlan(plan);

                var graph = AllControls(tab).OfType<WeightAndBalanceGraph>().Single();
                // Take-off: 600 kg at 100 cm, 40 l of Avtur (32.4 kg) at 110 cm, 100 kg at 120 cm;
                // landing with the 10 l reserve (8.1 kg) left.
                Assert.Equal(732.4f, graph.TakeoffWeight.Kgs, 2);
                // Take-off moment: 600 x 100 + 32.4 x 110 + 100 x 120 = 60000 + 3564 + 12000 =
                // 75564 kg cm, divided by the weight for the centre of gravity.
                Assert.Equal(75564f / 732.4f, graph.TakeoffCofG.GetValue(DistanceUnit.Centimetres), 2);
                // The 30 litres burnt weigh 24.3 kg, so 732.4 - 24.3 = 708.1, and the moment
                // becomes 60000 + 891 + 12000 = 72891.
                Assert.Equal(708.1f, graph.LandingWeight.Kgs, 2);
                Assert.Equal(72891f / 708.1f, graph.LandingCofG.GetValue(DistanceUnit.Centimetres), 2);
            }
        }
    }
}
