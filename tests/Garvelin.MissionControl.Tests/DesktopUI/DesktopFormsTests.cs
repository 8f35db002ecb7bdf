/*
 * Runs desktop forms and controls the way a user would: the Settings item of the Tools menu opens
 * its dialog, which a ModalDialogs step reads and changes; a distance entry is set and typed into;
 * a shortcut shared by two actions is pressed; and the weather panel's altitude slider is read.
 * The class joins the "Settings store" collection and reads and writes the global
 * UnitSettings.Current and ApplicationSettings.Current. A test that changes one of them either
 * puts it back in a finally block or checks what was saved. AllControls walks the whole control
 * tree, so nested controls are found without knowing the layout.
 */
using System.Linq;
using System.Windows.Forms;
using Garvelin.Components.Common;
using Garvelin.MissionControl.Tests.Settings;
using PRITEDEX.Freedom.Desktop.UI;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.DesktopUI
{
    [Collection("Settings store")]
    public class DesktopFormsTests
    {
        /// <summary>
        /// The fixture is received but not stored; the tests reach settings only through the global
        /// Current instances.
        /// </summary>
        public DesktopFormsTests(SettingsStoreFixture store)
        {
        }

        [Fact]
        public void TheSettingsDialogOpensFromToolsWithReadableLabelsAndSavesAChangedUnitWhenClosed()
        {
            // A known starting unit lets the dialog show Nautical miles, so choosing Statute miles
            // is a real change that has to be saved.
            UnitSettings.Current.DistanceUnit = DistanceUnit.NauticalMiles;
            // The handler passed in does nothing; only the Tools menu's Settings item is used.
            var menus = new MainMenuItems((s, e) => { });
            string title = null, unit = null;

            using (var dialogs = new ModalDialogs(form =>
            {
                // Returning false for any other open form makes ModalDialogs keep offering forms
                // on later ticks until the SettingsForm is shown.
                if (!(form is SettingsForm))
                    return false;
                title = form.Text;
                // The distance unit field: its name label and the drop-down of the allowed units.
                var field = AllControls(form).OfType<UserControl>()
                    .FirstOrDefault(c => c.Controls.OfType<Label>().Any(l => l.Text == "Distance"));
                // With the null-conditionals, a missing field leaves unit null so the assertion
                // below reports it, instead of the step throwing inside a timer tick.
                var units = field?.Controls.OfType<ComboBox>().Single();
                unit = units?.Text;
                if (units != null)
                    units.SelectedItem = "Statute miles";
                // Closing the form ends its modal loop, so the PerformClick below can return.
                form.Close();
                return true;
            }))
            {
                // PerformClick opens the dialog modally and returns only after the step has closed
                // it; AllDone then shows the step ran.
                menus.Tools.MenuItem.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Settings").PerformClick();
                Assert.True(dialogs.AllDone);
            }

            Assert.Equal("Settings", title);
            Assert.Equal("Nautical miles", unit);
            // Loading UnitSettings afresh rather than reading Current proves the new unit was
            // written to the store, not only held in memory.
            Assert.Equal(DistanceUnit.StatuteMiles, SettingsBase.Load<UnitSettings>().DistanceUnit);
        }

        [Fact]
        public void DistanceEntryShowsTheValueInItsUnitsAndReadsBackWhatIsTyped()
        {
            using (var entry = new DistanceEntryControl { Units = DistanceUnit.Kilometres })
            {
                entry.Value = new Distance(1, DistanceUnit.NauticalMiles);
                // 1 nautical mile is 1.852 km, shown to one decimal as "1.9".
                Assert.Equal("1.9", entry.Text);

                entry.Text = "5";
                // Typed text is read in the entry's own unit, so "5" is 5 km.
                Assert.Equal(5f, entry.Value.GetValue(DistanceUnit.Kilometres), 3);

                entry.Text = "five";
                // Text that is not a number leaves the entry with no value rather than throwing.
                Assert.False(entry.HasValue);
            }
        }

        [Fact]
        public void AShortcutRunsTheActionMadeAvailableLastAndNoneOnceHidden()
        {
            int openedRoute = 0, openedPlan = 0;
            var openRoute = new MenuAction("OpenRouteTest", (s, e) => openedRoute++, Keys.Control | Keys.F11, MenuAction.Flags.None);
            var openPlan = new MenuAction("OpenPlanTest", (s, e) => openedPlan++, Keys.Control | Keys.F11, MenuAction.Flags.None);

            // Both actions are bound to Ctrl+F11; with both available, only the one created last
            // runs.
            Assert.True(MenuAction.HandleKeyPress(Keys.Control | Keys.F11));
            Assert.Equal(0, openedRoute);
            Assert.Equal(1, openedPlan);

            openPlan.Available = false;
            openRoute.Available = true;
            // Once the later action is hidden, the key falls to the other one that is still
            // available.
            Assert.True(MenuAction.HandleKeyPress(Keys.Control | Keys.F11));
            Assert.Equal(1, openedRoute);

            openRoute.Available = false;
            // With no available action bound to the key, the press is reported as not handled.
            Assert.False(MenuAction.HandleKeyPress(Keys.Control | Keys.F11));
        }

        [Fact]
        public void TheWeatherPanelsAltitudeSliderStartsAtTheDefaultWaypointAltitudeInTheAltitudeUnit()
        {
            // Both global settings are saved in a tuple so the finally block can restore them
            // together.
            var (unit, altitude) = (UnitSettings.Current.AltitudeUnit, ApplicationSettings.Current.DefaultRouteWaypointAltitude);
            UnitSettings.Current.AltitudeUnit = DistanceUnit.Metres;
            ApplicationSettings.Current.DefaultRouteWaypointAltitude = new Distance(2000, DistanceUnit.Feet);
            try
            {
                using (var panel = new WeatherSidebarPanel(null, null))
                {
                    // 2000 ft is 610 m, on a slider of 0 to 2438 m
                    Assert.Equal(610, AllControls(panel).OfType<TrackBar>().Single(t => t.Name == "_forecastAltitudeTrackBar").Value);
                    // The text box shows the slider's value in the same unit.
                    Assert.Equal("610", AllControls(panel).OfType<TextBox>().Single().Text);
                }
            }
            finally
            {
                (UnitSettings.Current.AltitudeUnit, ApplicationSettings.Current.DefaultRouteWaypointAltitude) = (unit, altitude);
            }
        }

        /// <summary>
        /// Yields each child before its own descendants, recursing one level at a time.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (var grandChild in AllControls(child))
                    yield return grandChild;
            }
        }
    }
}
