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
        public DesktopFormsTests(SettingsStoreFixture store)
        {
        }

        [Fact]
        public void SettingsDialogSavesAChangedUnitWhenClosed()
        {
            UnitSettings.Current.DistanceUnit = DistanceUnit.NauticalMiles;

            using (var form = new SettingsForm())
            {
                form.Show();
                Application.DoEvents();

                // The distance unit field: its name label and the drop-down of the allowed units.
                var field = AllControls(form).OfType<UserControl>()
                    .First(c => c.Controls.OfType<Label>().Any(l => l.Text == Vocab("UnitSettings.DistanceUnit")));
                var units = field.Controls.OfType<ComboBox>().Single();
                Assert.Equal(Vocab("DistanceUnit.NauticalMiles"), units.Text);

                units.SelectedIndex = units.Items.IndexOf(Vocab("DistanceUnit.StatuteMiles"));
                form.Close();
            }

            Assert.Equal(DistanceUnit.StatuteMiles, SettingsBase.Load<UnitSettings>().DistanceUnit);
        }

        [Fact]
        public void DistanceEntryShowsTheValueInItsUnitsAndReadsBackWhatIsTyped()
        {
            using (var entry = new DistanceEntryControl { Units = DistanceUnit.Kilometres })
            {
                entry.Value = new Distance(1, DistanceUnit.NauticalMiles);
                Assert.Equal("1.9", entry.Text);

                entry.Text = "5";
                Assert.Equal(5f, entry.Value.GetValue(DistanceUnit.Kilometres), 3);

                entry.Text = "five";
                Assert.False(entry.HasValue);
            }
        }

        [Fact]
        public void AShortcutRunsTheActionMadeAvailableLastAndNoneOnceHidden()
        {
            int openedRoute = 0, openedPlan = 0;
            var openRoute = new MenuAction("OpenRouteTest", (s, e) => openedRoute++, Keys.Control | Keys.F11, MenuAction.Flags.None);
            var openPlan = new MenuAction("OpenPlanTest", (s, e) => openedPlan++, Keys.Control | Keys.F11, MenuAction.Flags.None);

            Assert.True(MenuAction.HandleKeyPress(Keys.Control | Keys.F11));
            Assert.Equal(0, openedRoute);
            Assert.Equal(1, openedPlan);

            openPlan.Available = false;
            openRoute.Available = true;
            Assert.True(MenuAction.HandleKeyPress(Keys.Control | Keys.F11));
            Assert.Equal(1, openedRoute);

            openRoute.Available = false;
            Assert.False(MenuAction.HandleKeyPress(Keys.Control | Keys.F11));
        }

        private static string Vocab(string key)
        {
            return PRITEDEX.Freedom.Service.VocabularyService.Instance.GetText(key);
        }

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
