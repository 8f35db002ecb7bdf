/*
 * Tests the checklist manager's file storage in a temporary folder created for each test instance.
 * It covers saving into a group and loading back, ordering by Order, dropping sections with no
 * items, deleting, and falling back on the default universal checklists. Dispose restores the
 * global default checklist directory and deletes the folder, because the second test changes that
 * shared setting.
 */
using System;
using System.IO;
using System.Linq;
using Garvelin.Checklists;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.RoutePlan
{
    public class ChecklistTests : IDisposable
    {
        /// <summary>
        /// xunit creates a new instance for each test, so each test gets its own folder and never
        /// sees another test's files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "i14-checklists-" + Guid.NewGuid().ToString("N"));
        private readonly string _defaults = SystemSettings.Current.DefaultChecklistDirectory;

        public void Dispose()
        {
            SystemSettings.Current.DefaultChecklistDirectory = _defaults;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void AChecklistSavedInItsGroupIsLoadedBackWithoutItsEmptySectionsAndInOrder()
        {
            var manager = new ChecklistManager(Path.Combine(_folder, "User"));
            var checks = new Checklist { Title = "Before take-off", Order = 2 };
            checks.Sections.Add(new ChecklistSection { Title = "Engine" });
            checks.Sections[0].AddItem("Mags", "Checked");
            checks.Sections[0].AddItem("Carb heat", "Cold");
            checks.Sections.Add(new ChecklistSection { Title = "Empty" });
            manager.SaveChecklist(checks, "G-ABCD");
            manager.SaveChecklist(new Checklist { Title = "Start", Order = 1, Sections = { new ChecklistSection { Items = { new ChecklistItem("Beacon", "On") } } } }, "G-ABCD");

            var loaded = manager.GetChecklist("G-ABCD", "Before take-off");

            // The section "Empty" has no items and is not loaded back, which leaves only Engine.
            Assert.Equal(2, loaded.Order);
            var section = Assert.Single(loaded.Sections);
            Assert.Equal("Engine", section.Title);
            Assert.Equal(new[] { "Mags:Checked", "Carb heat:Cold" }, section.Items.Select(i => i.Name + ":" + i.Task));
            // Listed by Order, so Start (1) comes before Before take-off (2) even though it was
            // saved second.
            Assert.Equal(new[] { "Start", "Before take-off" }, manager.GetChecklists("G-ABCD").Select(c => c.Title));

            manager.DeleteChecklist("G-ABCD", loaded);
            // After the delete, the title is no longer found and null comes back.
            Assert.Null(manager.GetChecklist("G-ABCD", "Before take-off"));
        }

        [Fact]
        public void AnEmptyChecklistFolderGetsTheDefaultUniversalChecklists()
        {
            // Points the defaults at a folder holding one global checklist, written there by a
            // manager of its own before the user manager is built.
            SystemSettings.Current.DefaultChecklistDirectory = Path.Combine(_folder, "Defaults");
            new ChecklistManager(Path.Combine(_folder, "Defaults")).SaveChecklist(new Checklist { Title = "Walk round" }, ChecklistManager.GlobalChecklistGroupName);

            var manager = new ChecklistManager(Path.Combine(_folder, "User"));

            // The user folder holds nothing of its own, so the global group lists the single
            // default checklist.
            Assert.Equal(new[] { "Walk round" }, manager.GetChecklistNames(ChecklistManager.GlobalChecklistGroupName));
        }
    }
}
