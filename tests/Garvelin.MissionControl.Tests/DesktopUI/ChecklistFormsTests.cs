/*
 * Drives the checklist manager form end to end through scripted modal dialog steps. It names a new
 * checklist and types one item in the editor that opens. It then reopens the checklist by a
 * simulated double-click on its tree node and reads the editor's rows back. Last, it loads the
 * checklist through a fresh ChecklistManager to check the item reached disk. The constructor
 * points the global checklist directory at the fixture's folder and Dispose puts the captured
 * value back, while the settings store collection keeps this class from running alongside others
 * in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Garvelin.Checklists;
using Garvelin.Desktop.Controls;
using Garvelin.MissionControl.Tests.Settings;
using PRITEDEX.Freedom.Desktop.UI;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.DesktopUI
{
    [Collection("Settings store")]
    public class ChecklistFormsTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so this captures the setting before
        /// it is replaced, for Dispose to restore.
        /// </summary>
        private readonly string _checklists = SystemSettings.Current.ChecklistDirectory;

        public ChecklistFormsTests(SettingsStoreFixture store)
        {
            SystemSettings.Current.ChecklistDirectory = Path.Combine(store.Folder, "Checklists");
        }

        public void Dispose()
        {
            SystemSettings.Current.ChecklistDirectory = _checklists;
        }

        [Fact]
        public void AChecklistIsCreatedEditedAndReopenedFromTheChecklistManager()
        {
            string[] reopened = null;
            using (var manager = new CreateChecklistForm())
            {
                var tree = ModalDialogs.Find<TreeView>(manager, "_treeView");
                // Controls are found by name through a recursive search; the add button is an item
                // of the tool strip, looked up by its item name.
                var add = ModalDialogs.Find<ToolStrip>(manager, "toolStrip1").Items["_addChecklistToolStripButton"];

                // Add: the name, then the editor of the new checklist, where an item is typed.
                using (var dialogs = new ModalDialogs(
                    form =>
                    {
                        // A step returns false for forms it does not handle, leaving it at the
                        // head of the queue for the next form or tick; returning true dequeues it.
                        if (!(form is SingleValueEntryForm)) return false;
                        // The name dialog is expected to hold exactly one text box; Single throws
                        // otherwise.
                        form.Controls.OfType<TextBox>().Single().Text = "Before take-off";
                        form.AcceptButton.PerformClick();
                        return true;
                    },
                    form =>
                    {
                        if (!(form is ChecklistEditorForm)) return false;
                        var grid = form.Controls.OfType<DataGridView>().Single();
                        // An item added by the editor's button, then its cells typed.
                        ModalDialogs.Find<Button>(form, "_btnAddItem").PerformClick();
                        // Row 0 is the row the add button created; the final assertions expect
                        // exactly this one Name and Task pair.
                        grid.Rows[0].Cells["Name"].Value = "Mags";
                        grid.Rows[0].Cells["Task"].Value = "Checked";
                        // The editor is only closed, yet the last assertion expects the item to be
                        // stored on disk.
                        form.Close();
                        return true;
                    }))
                {
                    add.PerformClick();
                    // True only if both steps took their dialogs, in order, inside the modal loops
                    // run before PerformClick returned.
                    Assert.True(dialogs.AllDone);
                }

                // The new checklist is looked for among the children of the first root node;
                // Single fails if the name is absent or appears twice.
                var node = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Before take-off");
                using (var dialogs = new ModalDialogs(form =>
                {
                    if (!(form is ChecklistEditorForm)) return false;
                    var grid = form.Controls.OfType<DataGridView>().Single();
                    // The grid's new-row placeholder is skipped so only real items are collected,
                    // each joined as Name:Task.
                    reopened = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                        .Select(r => r.Cells["Name"].Value + ":" + r.Cells["Task"].Value).ToArray();
                    form.Close();
                    return true;
                }))
                {
                    // OnNodeMouseDoubleClick is protected, so it is invoked by reflection to raise
                    // the node double-click a user's two clicks on the node would raise.
                    typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) });
                    Assert.True(dialogs.AllDone);
                }
            }

            // reopened is set only inside the step, so it stays null and fails here if the editor
            // never opened.
            Assert.Equal(new[] { "Mags:Checked" }, reopened);
            // A new manager over the same directory reads the checklist back from its files, apart
            // from the forms.
            var saved = new ChecklistManager(SystemSettings.Current.ChecklistDirectory).GetChecklist("Before take-off");
            Assert.Equal(new[] { "Mags:Checked" }, saved.Sections[0].Items.Select(i => i.Name + ":" + i.Task));
        }
    }
}
