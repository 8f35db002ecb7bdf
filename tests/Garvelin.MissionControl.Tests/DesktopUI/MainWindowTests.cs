/*
 * Exercises the start-up windows and the main window. It checks the tab pages and top menus the
 * form builds, a Ctrl+G shortcut toggling the map engine's GPS lock, and a received chat packet
 * reaching the timeline list. It also runs a first start through the splash screen, which asks for
 * the language and the disclaimer, and adds a vehicle from the Tools menu. The constructor calls
 * ClientContext.Ensure and swaps the global settings directory and device licence path for paths
 * under the fixture's folder, and Dispose restores both. Tests that change further globals save
 * and restore them themselves, and each main form built is released through
 * ClientContext.DisposeMainForm in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Garvelin.Components.Common;
using Garvelin.MissionControl.Tests.DataAccess;
using Garvelin.RoutePlan;
using Garvelin.ThunderCloud.Client.Whiteboard;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using Garvelin.Windows.UI;
using Garvelin.Windows.UI.Timeline;
using PRITEDEX.Freedom.Desktop.UI;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.DesktopUI
{
    /// <summary>
    /// The start's windows: the splash screen of a first run and the main window.
    /// </summary>
    [Collection(DataStoreCollection.Name)]
    public class MainWindowTests : IDisposable
    {
        /// <summary>
        /// The settings object current at construction; every path change below, in the constructor
        /// and in the tests, is made on it.
        /// </summary>
        private readonly SystemSettings _system = SystemSettings.Current;
        /// <summary>
        /// Original values, captured before the constructor replaces them, for Dispose to restore.
        /// </summary>
        private readonly string _settings, _deviceLicence;

        public MainWindowTests(DataStoreFixture stores)
        {
            ClientContext.Ensure();
            _settings = _system.SettingsDirectory;
            _deviceLicence = _system.DeviceLicencePath;
            _system.SettingsDirectory = Path.Combine(stores.Folder, "Settings");
            _system.DeviceLicencePath = Path.Combine(stores.Folder, "Device.lic");
        }

        public void Dispose()
        {
            _system.SettingsDirectory = _settings;
            _system.DeviceLicencePath = _deviceLicence;
        }

        [Fact]
        public void TheMainWindowHoldsItsPagesAndMenusAndAShortcutRunsItsMapCommand()
        {
            var form = new GarvelinMainForm();
            try
            {
                // Showing the form and pumping queued messages lets its load-time work run before
                // the tabs and menus are inspected.
                form.Show();
                Application.DoEvents();

                var tabs = ModalDialogs.Find<GarvelinTabControl>(form, "_tabControl");
                // Pages are compared by Name and in order, so adding, removing or reordering a
                // page fails this check.
                Assert.Equal(new[] { "WelcomeTab", "MapTab", "RoutePlannerTab", "WeightAndBalanceTab" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Name));
                // The map tab, not the welcome tab listed first, is expected to be selected after
                // start-up.
                Assert.Same(form.MapTab, tabs.SelectedTab);
                Assert.Equal("Map", form.MapTab.Text);
                Assert.Equal(new[] { "File", "Route", "View", "Tools", "Checklists", "Mission Log", "ORBAT" },
                    form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));

                // Ctrl+G: Route > Lock to GPS
                var engine = form.MapTab.Map.MapEngine;
                // The state before the key press is read so the check holds whichever way the lock
                // starts.
                bool locked = engine.LockToGps;
                // ProcessCmdKey is protected on Form, so it is reached by reflection; it returns
                // true when the key was handled as a command.
                var processCmdKey = typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic);
                Assert.True((bool)processCmdKey.Invoke(form, new object[] { new Message(), Keys.Control | Keys.G }));
                // One Ctrl+G flips the lock.
                Assert.Equal(!locked, engine.LockToGps);
            }
            finally
            {
                ClientContext.DisposeMainForm(form);
            }
        }

        /// <summary>The whiteboard client handling a packet as it does one the server sends.</summary>
        private class ReceivingWhiteboard : WhiteboardClient
        {
            public ReceivingWhiteboard() : base("127.0.0.1", 9, false, 1, false) { }

            /// <summary>
            /// ProcessMessage is reachable from this subclass; Receive hands it the packet's type
            /// and serialised bytes, the path a packet from the server takes.
            /// </summary>
            public void Receive(Packet packet)
            {
                ProcessMessage(packet.PacketType, packet.ToBytes());
            }
        }

        [Fact]
        public void AChatTextFromTheGroupShowsInTheTimeline()
        {
            // the start connects the whiteboard before it makes the main window
            var whiteboard = new ReceivingWhiteboard();
            var form = new GarvelinMainForm();
            try
            {
                // The form is never shown or pumped here, so the timeline row is expected to exist
                // as soon as Receive returns.
                whiteboard.Receive(new TextPacket(DateTime.UtcNow.Ticks, 2, "1,bob|~|hello"));

                // The timeline is found by type anywhere in the form, then its single list view
                // and that view's single row; any extra row fails Single.
                var row = ModalDialogs.AllControls(form).OfType<TimelineControl>().Single().Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Single();
                // Sub-items 1 and 2 hold the sender and the text; sub-item 0 is not checked.
                Assert.Equal(new[] { "bob", "hello" }, new[] { row.SubItems[1].Text, row.SubItems[2].Text });
            }
            finally
            {
                // The static instance is cleared so later tests in the process do not reach this
                // whiteboard through it.
                WhiteboardClient.Instance = null;
                whiteboard.Dispose();
                ClientContext.DisposeMainForm(form);
            }
        }

        [Fact]
        public void AFirstRunFromTheShippedSettingsAsksForTheLanguageThenShowsTheDisclaimerUntilItIsClosed()
        {
            // The in-memory language and disclaimer values are saved here and restored in finally,
            // since the test overwrites them with the shipped defaults.
            var current = DesktopSettings.Current;
            var language = current.Language;
            var accepted = current.DisclaimerAccepted;
            // A new install: the start copies the shipped settings into an empty settings folder.
            _system.SettingsDirectory = Path.Combine(_system.SettingsDirectory, "..", "FirstRun");
            Program.CopyMissingSettings();
            // Loaded from the folder just filled, so the values the splash screen sees below are
            // those a first start would have.
            var shipped = SettingsBase.Load<DesktopSettings>();
            current.Language = shipped.Language;
            current.DisclaimerAccepted = shipped.DisclaimerAccepted;
            try
            {
                // The queue only offers forms to its head step, so the language form must be
                // handled before the disclaimer.
                using (var dialogs = new ModalDialogs(
                    form =>
                    {
                        if (!(form is LanguageSelectionForm))
                            return false;
                        // The item is selected by its display string; the saved language must then
                        // read back as EnGb.
                        ModalDialogs.Find<ComboBox>(form, "_cmbLanguages").SelectedItem = "English (UK)";
                        ModalDialogs.Find<Button>(form, "_btnSave").PerformClick();
                        return true;
                    },
                    form =>
                    {
                        if (!(form is DisclaimerForm))
                            return false;
                        form.AcceptButton.PerformClick();
                        return true;
                    }))
                using (var splash = new SplashScreen())
                {
                    // ShowDialog runs its own message loop, where the steps' timer ticks, and
                    // returns when the splash screen closes.
                    splash.ShowDialog();
                    Assert.True(dialogs.AllDone);
                }

                // The next start finds the language chosen and the disclaimer accepted.
                var saved = SettingsBase.Load<DesktopSettings>();
                // Read back from disk, so the choices must have been saved, not only held in
                // memory.
                Assert.Equal(LanguageCode.EnGb, saved.Language);
                // Only that some acceptance value was stored is checked, not what it is.
                Assert.NotEmpty(saved.DisclaimerAccepted);
            }
            finally
            {
                current.Language = language;
                current.DisclaimerAccepted = accepted;
            }
        }

        [Fact]
        public void VehicleSetUpFromToolsAddsAVehicleThatTheNextStartLists()
        {
            // User data is moved to a VehicleSetUp folder under the user directory for this test
            // only and restored in finally.
            var userData = _system.UserDataDirectory;
            _system.UserDataDirectory = Path.Combine(_system.UserDirectory, "VehicleSetUp");
            var form = new GarvelinMainForm();
            try
            {
                form.Show();
                Application.DoEvents();
                using (var dialogs = new ModalDialogs(
                    f =>
                    {
                        if (!(f is VehicleSelectionForm))
                            return false;
                        // Add opens the set-up form, a dialog of its own, once this step is done.
                        f.BeginInvoke((Action)ModalDialogs.Find<Button>(f, "_btnAdd").PerformClick);
                        return true;
                    },
                    f =>
                    {
                        if (!(f is VehicleSetupForm))
                            return false;
                        ModalDialogs.Find<TextBox>(f, "_txtName").Text = "Van 2";
                        // 60 knots, set through the control's Value, is checked again after the
                        // vehicle file is reloaded.
                        ModalDialogs.Find<SpeedEntryControl>(f, "_txtCruiseSpeed").Value = new Speed(60, SpeedUnit.Knots);
                        f.AcceptButton.PerformClick();
                        return true;
                    },
                    f =>
                    {
                        // A second step for the selection form ends it once set-up is done; it
                        // cannot run earlier because the set-up step stands ahead of it in the
                        // queue.
                        if (!(f is VehicleSelectionForm))
                            return false;
                        f.CancelButton.PerformClick();
                        return true;
                    }))
                {
                    // The menu item is found by its displayed text; Single fails if it is absent
                    // or doubled.
                    form.MenuItems.Tools.MenuItem.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Show vehicle setup").PerformClick();
                    Assert.True(dialogs.AllDone);
                }
            }
            finally
            {
                ClientContext.DisposeMainForm(form);
                _system.UserDataDirectory = userData;
            }

            // A new VehicleManager reads the vehicle file from the same VehicleSetUp folder the
            // form wrote to, after the user data directory was restored.
            var vehicles = new VehicleManager(Path.Combine(_system.UserDirectory, "VehicleSetUp", "Vehicles" + VehicleManager.VehicleFileExtension)).Vehicles;
            // A Default vehicle precedes the added one, so index 1 below is Van 2.
            Assert.Equal(new[] { "Default", "Van 2" }, vehicles.Select(v => v.Name));
            // Converted back to knots and compared to three decimal places.
            Assert.Equal(60f, vehicles[1].CruiseSpeed.GetValue(SpeedUnit.Knots), 3);
        }
    }
}
