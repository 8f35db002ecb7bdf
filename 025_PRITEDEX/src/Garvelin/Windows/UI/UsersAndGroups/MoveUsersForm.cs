/*
 * Lets the user choose which class members belong to one mission, using three checkbox grids:
 * members of the current class, who are added directly, and members of shared classes and of other
 * classes, who are handled by invites. Loading fills three DataTables from the given classes and
 * ticks each row whose id is already among the mission's group members. Each later tick goes
 * through the table's ColumnChanged handler into the add, invite and remove id sets, and that
 * section's Select All box is kept in step. On OK the dialog asks for confirmation, then sends
 * add, remove and invite requests through the cloud service. The service callbacks update the
 * mission's member list and post system messages, and one search box filters all three grids at
 * once.
 */
using Garvelin.Common;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.ThunderCloud.Client.Whiteboard;
using Garvelin.Windows.UI.Notifications;
using Garvelin.Windows.UI.UserControls;
using PRITEDEX.Freedom.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

// ReSharper disable InconsistentNaming

namespace Garvelin.Windows.UI.UsersAndGroups
{
    public class MoveUsersForm : Form
    {
        /// <summary>
        /// Supplies the mission list used to tag internal rows, and the group members looked up
        /// after an add succeeds.
        /// </summary>
        private readonly Supergroup _supergroup;
        /// <summary>
        /// Rows from the class with this Id go to the internal grid; every other class goes to the
        /// shared or external grid.
        /// </summary>
        private readonly SupergroupClass _supergroupClass;
        private readonly SupergroupMission _mission;
        /// <summary>
        /// Every class whose members are listed; at load they are grouped by supergroup and ordered
        /// by name.
        /// </summary>
        private readonly IEnumerable<ISupergroupClass> _classes;
        private readonly IThunderCloudService _thunderCloudService;
        private readonly VocabularyService _vocab = VocabularyService.Instance;

        /// <summary>
        /// Display text per member for each section, filled by PopulateUI and then copied into the
        /// matching table. Add throws on a key that compares equal to one already present, and
        /// PopulateUI's catch then logs the error and stops filling.
        /// </summary>
        private Dictionary<IClassMember, string> _allInternalUsers;
        private Dictionary<IClassMember, string> _allSharedUsers;
        private Dictionary<IClassMember, string> _allExternalUsers;

        /// <summary>
        /// _suppressSelectAllHandler stops SelectAllUsersOnCheckedChanged from rewriting every row
        /// when CheckBoxSelectAll sets a box in code. _suppressFullCheck stops CheckBoxSelectAll
        /// from rescanning the table for each row written during a Select All pass.
        /// </summary>
        private bool _suppressSelectAllHandler;
        private bool _suppressFullCheck;

        /// <summary>
        /// Pending changes held as member ids. Add holds ticked internal rows and invite holds
        /// ticked shared or external rows. Remove holds unticked internal rows, plus, at save,
        /// invite-section rows that were ticked at load and are now unticked.
        /// </summary>
        private HashSet<int> _membersToAdd = new HashSet<int>();
        private HashSet<int> _membersToInvite = new HashSet<int>();
        private HashSet<int> _membersToRemove = new HashSet<int>();
        /// <summary>
        /// Shared and external ids that were ticked at load, so these members are not invited again
        /// and can be queued for removal.
        /// </summary>
        private HashSet<int> _originalTickedInvitables = new HashSet<int>();

        /// <summary>
        /// Each grid binds through a BindingSource so the search box can filter rows through its
        /// Filter without changing the tables.
        /// </summary>
        private BindingSource sharedUsersBt = new BindingSource();
        private DataTable sharedDataTable = new DataTable();

        private BindingSource internalUsersBt = new BindingSource();
        private DataTable internalDataTable = new DataTable();

        private DataTable externalDataTable = new DataTable();
        private BindingSource externalUsersBt = new BindingSource();

        private IContainer components;
        private DataGridView dataGridUsersInternal;
        private ColumnHeader columnHeader1;
        private Button btnCancel;
        private Button btnSave;
        private Label labelMissionGroup;
        private Label lblOtherMissionGroups;
        private DataGridView dataGridUsersExternal;
        private Label lblSharedMissionGroups;
        private DataGridView dataGridSharedUsers;
        private ColumnHeader columnHeader2;
        private TextBox searchUser;
        private PictureBox searchUserIcon;
        private Panel searchUserPanel;
        private Label searchIntUserNotFound;
        private Label searchExtUserNotFound;
        private Label searchShUserNotFound;
        private CheckBox selectAllInternalUsers;
        private CheckBox selectAllExternalUsers;
        private CheckBox selectAllSharedUsers;
        private Button clearSelectionIntUsers;
        private Button clearSelectionSharedUsers;
        private Button clearSelectionExternalUsers;

        /// <summary>
        /// Builds three tables with the same columns: Selected bool, Name string, and a hidden
        /// ClassMember object that holds the member itself. It binds each grid through its
        /// BindingSource and stores the arguments, and rows are only filled on Load. The column
        /// lookups below rely on the columns the grids generate from the bound tables.
        /// </summary>
        public MoveUsersForm(Supergroup supergroup, SupergroupClass supergroupClass, SupergroupMission mission, IEnumerable<ISupergroupClass> classes)
        {
            // Every add, remove and invite request made by this form goes through this service.
            _thunderCloudService = Common.UIContext.Actx.GetService<IThunderCloudService>();
            InitializeComponent();

            internalDataTable.Columns.Add("Selected", typeof(bool));
            internalDataTable.Columns.Add("Name", typeof(string));
            internalDataTable.Columns.Add("ClassMember", typeof(object));

            externalDataTable.Columns.Add("Selected", typeof(bool));
            externalDataTable.Columns.Add("Name", typeof(string));
            externalDataTable.Columns.Add("ClassMember", typeof(object));

            sharedDataTable.Columns.Add("Selected", typeof(bool));
            sharedDataTable.Columns.Add("Name", typeof(string));
            sharedDataTable.Columns.Add("ClassMember", typeof(object));

            sharedUsersBt.DataSource = sharedDataTable;
            dataGridSharedUsers.DataSource = sharedUsersBt;

            internalUsersBt.DataSource = internalDataTable;
            dataGridUsersInternal.DataSource = internalUsersBt;

            externalUsersBt.DataSource = externalDataTable;
            dataGridUsersExternal.DataSource = externalUsersBt;

            // Only allow the Selected column to be ticked
            dataGridUsersInternal.Columns["Selected"].Width = 50;
            dataGridUsersInternal.Columns["Name"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridUsersInternal.Columns["Name"].ReadOnly = true; // Can't edit the rows of the Names
            dataGridUsersInternal.Columns["ClassMember"].Visible = false;

            dataGridUsersExternal.Columns["Selected"].Width = 50;
            dataGridUsersExternal.Columns["Name"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridUsersExternal.Columns["Name"].ReadOnly = true; // Can't edit the rows of the Names
            dataGridUsersExternal.Columns["ClassMember"].Visible = false;

            dataGridSharedUsers.Columns["Selected"].Width = 50;
            dataGridSharedUsers.Columns["Name"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridSharedUsers.Columns["Name"].ReadOnly = true;
            dataGridSharedUsers.Columns["ClassMember"].Visible = false;

            // DoubleBuffered is a protected DataGridView property, so reflection sets it on each
            // grid to reduce redraw flicker while scrolling and bulk ticking.
            typeof(DataGridView).InvokeMember("DoubleBuffered", BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null, dataGridSharedUsers, new object[] { true });
            typeof(DataGridView).InvokeMember("DoubleBuffered", BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null, dataGridUsersExternal, new object[] { true });
            typeof(DataGridView).InvokeMember("DoubleBuffered", BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null, dataGridUsersInternal, new object[] { true });

            _supergroup = supergroup;
            _supergroupClass = supergroupClass;
            _mission = mission;
            _classes = classes;

            _allInternalUsers = new Dictionary<IClassMember, string>();
            _allSharedUsers = new Dictionary<IClassMember, string>();
            _allExternalUsers = new Dictionary<IClassMember, string>();
        }

        /// <summary>
        /// The ColumnChanged handlers are attached only after PopulateUI. The Selected values
        /// written while building rows therefore never reach the handlers or the pending id sets.
        /// </summary>
        private void frmMoveUsers_Load(object sender, EventArgs e)
        {
            PopulateUI();
            internalDataTable.ColumnChanged += InternalDataTableOnColumnChanged;
            externalDataTable.ColumnChanged += ExternalDataTableOnColumnChanged;
            sharedDataTable.ColumnChanged += SharedDataTableOnColumnChanged;
        }

        /// <summary>
        /// Runs for every column change in the internal table, including those written by
        /// SelectDeselectTable, and does not check which column changed. Internal rows go straight
        /// to the add and remove sets (useInvites false), then the section's Select All box is
        /// re-evaluated. A null member is ignored.
        /// </summary>
        private void InternalDataTableOnColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            var member = (IClassMember)e.Row["ClassMember"];
            if (member == null)
            {
                return;
            }

            RowCheckedChanged((bool)e.Row["Selected"], member, false);
            CheckBoxSelectAll("internalUsers", member, (bool)e.Row["Selected"]);
        }

        /// <summary>
        /// Shared rows take the invite path: ticking queues an invite, and unticking only drops a
        /// pending invite. Removal of a member who was ticked at load is decided at save.
        /// </summary>
        private void SharedDataTableOnColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            var member = (IClassMember)e.Row["ClassMember"];
            if (member == null)
            {
                return;
            }

            RowCheckedChanged((bool)e.Row["Selected"], member, true);
            CheckBoxSelectAll("sharedUsers", member, (bool)e.Row["Selected"]);
        }

        /// <summary>
        /// External rows follow the same invite path as shared rows.
        /// </summary>
        private void ExternalDataTableOnColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            var member = (IClassMember)e.Row["ClassMember"];
            if (member == null)
            {
                return;
            }

            RowCheckedChanged((bool)e.Row["Selected"], member, true);
            CheckBoxSelectAll("externalUsers", member, (bool)e.Row["Selected"]);
        }

        /// <summary>
        /// A DataGridView checkbox edit stays uncommitted until the cell loses focus. Committing on
        /// the dirty-state change pushes each click into the DataTable at once, so ColumnChanged
        /// and the Select All sync run per click.
        /// </summary>
        private void DataGridViewUsersInternal_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dataGridUsersInternal.IsCurrentCellDirty && dataGridUsersInternal.CurrentCell is DataGridViewCheckBoxCell)
            {
                dataGridUsersInternal.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Same immediate commit as for the internal grid.
        /// </summary>
        private void DataGridViewUsersExternal_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dataGridUsersExternal.IsCurrentCellDirty && dataGridUsersExternal.CurrentCell is DataGridViewCheckBoxCell)
            {
                dataGridUsersExternal.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Same immediate commit as for the internal grid.
        /// </summary>
        private void DataGridViewUsersShared_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dataGridSharedUsers.IsCurrentCellDirty && dataGridSharedUsers.CurrentCell is DataGridViewCheckBoxCell)
            {
                dataGridSharedUsers.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Works out whether every row of one section is ticked and sets that section's Select All
        /// box to match. For the row that raised the change it uses the value passed in instead of
        /// reading the row. For example, with three rows of which two are ticked, ticking the third
        /// leaves isChecked true and the box becomes checked. A single unticked row makes it false.
        /// </summary>
        private void CheckBoxSelectAll(string userList, IClassMember classMember, bool rowChecked)
        {
            var isChecked = true;
            Logging.Instance.LogInformation("MoveUsersForm: IsFullListChecked: " + userList);

            // During a Select All pass every row comes through here. This return skips the rescan,
            // and the box already holds the state being written.
            if (_suppressFullCheck)
            {
                return;
            }

            DataTable table;
            CheckBox checkBox;

            // Maps userList to a table and its box. Any string other than "externalUsers" or
            // "sharedUsers" selects the internal section.
            switch (userList)
            {
                case "externalUsers":
                    dataGridUsersExternal.SuspendLayout();
                    table = externalDataTable;
                    checkBox = selectAllExternalUsers;
                    dataGridUsersExternal.ResumeLayout();
                    break;
                case "sharedUsers":
                    dataGridSharedUsers.SuspendLayout();
                    table = sharedDataTable;
                    checkBox = selectAllSharedUsers;
                    dataGridSharedUsers.ResumeLayout();
                    break;
                default:
                    dataGridUsersInternal.SuspendLayout();
                    table = internalDataTable;
                    checkBox = selectAllInternalUsers;
                    dataGridUsersInternal.ResumeLayout();
                    break;
            }

            foreach(DataRow row in table.Rows)
            {
                bool isRowChecked;

                // Use the checkbox state of the row we interacted with
                if ((IClassMember)row["ClassMember"] == classMember)
                {
                    isRowChecked = rowChecked;
                }
                else
                {
                    isRowChecked = (bool)row["Selected"];
                }

                if (!isRowChecked)
                {
                    isChecked = false;
                }
            }

            var checkBoxChecked = checkBox.Checked;

            if (table is null)
            {
                return;
            }

            // With this flag set, the CheckedChanged handler only relabels the box. Setting the
            // box here therefore does not tick or untick every row in the section.
            _suppressSelectAllHandler = true;

            if (checkBoxChecked != isChecked)
            {
                checkBox.Checked = isChecked;
            }

            _suppressSelectAllHandler = false;
        }
        /// <summary>
        /// Rebuilds all state from the constructor arguments. It clears the tables, dictionaries
        /// and pending sets, relabels the form, sorts members into the three sections, fills the
        /// tables and then applies the current search text. Any exception is logged, and the form
        /// may stay partly filled.
        /// </summary>
        private void PopulateUI()
        {
            try
            {
                internalDataTable.Clear();
                externalDataTable.Clear();
                sharedDataTable.Clear();
                _allInternalUsers.Clear();
                _allSharedUsers.Clear();
                _allExternalUsers.Clear();

                _membersToAdd.Clear();
                _membersToInvite.Clear();
                _membersToRemove.Clear();
                _originalTickedInvitables.Clear();

                // The labels use vocabulary lookups for the mission and class words and replace
                // the designer text.
                labelMissionGroup.Text = "Members in current " + _vocab.GetText("Supergroup.Mission") + " " + _vocab.GetText("Supergroup.Class") + " '(" + _mission.DefaultClass + ")'";
                lblSharedMissionGroups.Text = "Members in shared " + _vocab.GetText("Supergroup.Mission") + " " + _vocab.GetText("Supergroup.Classes");
                lblOtherMissionGroups.Text = "Members in other " + _vocab.GetText("Supergroup.Mission") + " " + _vocab.GetText("Supergroup.Classes");

                Text = "Members for " + _vocab.GetText("Supergroup.Mission") + " '" + _mission.Name + "' ";

                // Ids already in the mission; a row starts ticked when its member id is here. A
                // null GroupMembers gives an empty set, so no row starts ticked.
                var missionGroupMemberIds = new HashSet<int>(
                    _mission.GroupMembers?.Select(m => m.Id) ?? Enumerable.Empty<int>());

                // Maps each member id to the name of the first mission in _supergroup.Missions
                // that lists it, shown as a bracketed tag on internal rows. For example, if id 7
                // is in missions A and B in that order, its row ends with "[A]". Ids in no mission
                // get no tag, and a null Missions list gives an empty map.
                var missionMemberGroupsById = _supergroup.Missions?
                    .SelectMany(mission => (mission.GroupMembers ?? new List<GroupMember>())
                        .Select(member => new
                        {
                            Id = member.Id,
                            MissionName = mission.Name
                        }))
                    .GroupBy(x => x.Id)
                    .ToDictionary(g => g.Key, g => g.First().MissionName) ?? new Dictionary<int, string>();

                // Classes are ordered by supergroup name, then grouped by supergroup id. GroupBy
                // keeps first-appearance order, so the groups follow supergroup-name order, and
                // classes are ordered by name inside each group.
                var orderedClasses = _classes
                    .OrderBy(c => c.SupergroupName)
                    .ToList();

                foreach (var classesBySupergroup in orderedClasses.GroupBy(c => c.SupergroupId).ToList())
                {
                    var supergroupClasses = classesBySupergroup
                        .OrderBy(c => c.Name)
                        .ToList();

                    foreach (var supergroupClass in supergroupClasses)
                    {
                        var classMembers = supergroupClass.Members
                            .OrderBy(m => m.AliasOrUsername)
                            .ToList();

                        foreach (var classMember in classMembers)
                        {
                            // The current class is matched by Id, not by object. Every class
                            // passed in with that Id feeds the internal section.
                            if (supergroupClass.Id == _supergroupClass.Id)
                            {
                                missionMemberGroupsById.TryGetValue(classMember.Id, out var missionGroupName);

                                var missionGroupNameDisplay = string.IsNullOrEmpty(missionGroupName)
                                    ? string.Empty
                                    : $"[{missionGroupName}]";

                                _allInternalUsers.Add(classMember, $"{classMember.FormattedAliasWithName} {missionGroupNameDisplay}");
                            }
                            else
                            {
                                // Shared and external rows start with the supergroup and class
                                // names. Shared rows then show AliasOrUsername, and external rows
                                // show FormattedAliasWithName.
                                if (supergroupClass.IsShared)
                                {
                                    _allSharedUsers.Add(classMember, supergroupClass.SupergroupName + " -> " + supergroupClass.Name + " -> " + classMember.AliasOrUsername);
                                }
                                else
                                {
                                    _allExternalUsers.Add(classMember, supergroupClass.SupergroupName + " -> " + supergroupClass.Name + " -> " + classMember.FormattedAliasWithName);
                                }
                            }
                        }
                    }
                }

                // BeginLoadData turns off notifications, index maintenance and constraints while
                // rows are added. The finally block turns them back on even if adding a row
                // throws.
                internalDataTable.BeginLoadData();
                externalDataTable.BeginLoadData();
                sharedDataTable.BeginLoadData();

                try
                {
                    foreach (KeyValuePair<IClassMember, string> kvp in _allInternalUsers)
                    {
                        var supergroupClassMember = kvp.Key;
                        var newRow = internalDataTable.NewRow();
                        // Internal rows are not recorded in _originalTickedInvitables; their
                        // removal comes from unticking, through RowCheckedChanged.
                        newRow["Selected"] = missionGroupMemberIds.Contains(supergroupClassMember.Id);
                        newRow["Name"] = kvp.Value;
                        newRow["ClassMember"] = supergroupClassMember;
                        internalDataTable.Rows.Add(newRow);
                    }

                    foreach (KeyValuePair<IClassMember, string> kvp in _allExternalUsers)
                    {
                        var supergroupClassMember = kvp.Key;
                        var isSelected = missionGroupMemberIds.Contains(supergroupClassMember.Id);
                        var newRow = externalDataTable.NewRow();
                        newRow["Selected"] = isSelected;
                        newRow["Name"] = kvp.Value;
                        newRow["ClassMember"] = supergroupClassMember;
                        externalDataTable.Rows.Add(newRow);

                        // Recording ids ticked at load lets GetInviteIdsToSend skip members
                        // already in the mission, and lets save queue them for removal if they are
                        // unticked.
                        if (isSelected)
                        {
                            _originalTickedInvitables.Add(supergroupClassMember.Id);
                        }
                    }

                    foreach (KeyValuePair<IClassMember, string> kvp in _allSharedUsers)
                    {
                        var supergroupClassMember = kvp.Key;
                        var isSelected = missionGroupMemberIds.Contains(supergroupClassMember.Id);
                        var newRow = sharedDataTable.NewRow();
                        newRow["Selected"] = isSelected;
                        newRow["Name"] = kvp.Value;
                        newRow["ClassMember"] = supergroupClassMember;
                        sharedDataTable.Rows.Add(newRow);

                        if (isSelected)
                        {
                            _originalTickedInvitables.Add(supergroupClassMember.Id);
                        }
                    }
                }
                finally
                {
                    internalDataTable.EndLoadData();
                    externalDataTable.EndLoadData();
                    sharedDataTable.EndLoadData();
                }

                // Running the search handler with the current text applies any filter and sets,
                // for each section, whether the grid or its "No users" label is shown.
                SearchUserOnTextChanged(searchUser, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("MissionUsersForm: population", ex);
            }
        }

        /// <summary>
        /// btnSave has DialogResult OK, so the result is reset to None first. Answering No leaves
        /// the form open, and the result goes back to OK only after the updates have been started.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.None;

            // Unticked shared and external rows are queued for removal only if they were ticked at
            // load, as UpdateMembersToRemove checks.
            foreach (DataRow member in externalDataTable.Rows)
            {
                if (!(bool)member["Selected"])
                {
                    UpdateMembersToRemove((IClassMember)member["ClassMember"]);
                }
            }

            foreach (DataRow member in sharedDataTable.Rows)
            {
                if (!(bool)member["Selected"])
                {
                    UpdateMembersToRemove((IClassMember)member["ClassMember"]);
                }
            }

            // The confirmation lists counts under the question. For example, one add and three
            // invites give "Add 1 member" and "Invite 3 members". With no changes pending only the
            // question shows, and Yes then sends no request.
            var invitesToSend = GetInviteIdsToSend();

            var changeDetails = new List<string>();

            if (_membersToAdd.Count > 0)
            {
                changeDetails.Add($"Add {_membersToAdd.Count} {MemberLabel(_membersToAdd.Count)}");
            }

            if (_membersToRemove.Count > 0)
            {
                changeDetails.Add($"Remove {_membersToRemove.Count} {MemberLabel(_membersToRemove.Count)}");
            }

            if (invitesToSend.Count > 0)
            {
                changeDetails.Add($"Invite {invitesToSend.Count} {MemberLabel(invitesToSend.Count)}");
            }

            var confirmationMessage = $"Apply membership changes for '{_mission.Name}'?";

            if (changeDetails.Count > 0)
            {
                var newline = Environment.NewLine;

                confirmationMessage += $"{newline}{newline}{string.Join(newline, changeDetails)}";
            }

            if (MessageBox.Show(confirmationMessage, "Confirm Membership Changes", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            // The outcomes arrive in the callbacks passed to the service. Those callbacks log or
            // notify on error and report nothing back to this method.
            UpdateMembership();
            SendGroupInvites(invitesToSend);

            DialogResult = DialogResult.OK;

            // A null member is skipped. Only ids ticked at load are removed, because an unticked
            // row that was never ticked has nothing to undo.
            void UpdateMembersToRemove(IClassMember member)
            {
                if (member == null)
                {
                    return;
                }

                if (_originalTickedInvitables.Contains(member.Id))
                {
                    _membersToRemove.Add(member.Id);
                }
            }

            string MemberLabel(int count)
            {
                return count == 1
                    ? "member"
                    : "members";
            }
        }

        /// <summary>
        /// The button's DialogResult of Cancel closes the form, and nothing pending is applied.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Keeps the pending sets in step for one row toggle. Internal rows move between add and
        /// remove: ticking then unticking id 5 leaves 5 in remove and not in add, so
        /// UpdateMembership asks for its removal. Invite rows move in and out of the invite set,
        /// and ticking also cancels a pending removal.
        /// </summary>
        private void RowCheckedChanged(bool isChecked, IClassMember classMember, bool useInvites)
        {
            if (isChecked)
            {
                if (!useInvites)
                {
                    _membersToAdd.Add(classMember.Id);
                    _membersToRemove.Remove(classMember.Id);
                }
                else
                {
                    _membersToInvite.Add(classMember.Id);
                    _membersToRemove.Remove(classMember.Id);
                }
            }
            else
            {
                if (!useInvites)
                {
                    _membersToAdd.Remove(classMember.Id);
                    _membersToRemove.Add(classMember.Id);
                }
                else
                {
                    _membersToInvite.Remove(classMember.Id);
                }
            }
        }

        /// <summary>
        /// Sends at most one add request and one remove request, each as a comma-separated id list
        /// with ids of 0 or below dropped. For example, an add set of {12, 0, 5} sends "12,5", in
        /// the set's own order.
        /// </summary>
        private void UpdateMembership()
        {
            var memberIdsToAdd = _membersToAdd
                .Where(id => id > 0)
                .Distinct()
                .ToList();

            if (memberIdsToAdd.Count > 0)
            {
                var memberIds = string.Join(",", memberIdsToAdd);

                // On success the callback mirrors the add locally. It looks up each id among the
                // supergroup's members (the first entry per id wins), appends those not yet in the
                // mission and posts a membership system message for each. Ids not found there are
                // sent to the service but left out of the local list.
                _thunderCloudService.AddUsersToMissionAsync(_mission.Id, memberIds, r =>
                {
                    if (!string.IsNullOrEmpty(r.Error))
                    {
                        Logging.Instance.LogError("UpdateMembership()", r.Error);
                        return;
                    }

                    // GroupMembers can be null for a mission with no members yet; a list is
                    // created so the appends below have somewhere to go.
                    if (_mission.GroupMembers == null)
                    {
                        _mission.GroupMembers = new List<GroupMember>();
                    }

                    var supergroupMemberById = (_supergroup.GroupMembers ?? new List<GroupMember>())
                        .GroupBy(m => m.Id)
                        .ToDictionary(g => g.Key, g => g.First());

                    var existingMissionMemberIds = new HashSet<int>(
                        _mission.GroupMembers.Select(m => m.Id));

                    foreach (var memberId in memberIdsToAdd)
                    {
                        if (!supergroupMemberById.TryGetValue(memberId, out var member))
                        {
                            continue;
                        }

                        // HashSet.Add returns false for an id already present, which prevents both
                        // a duplicate entry and a duplicate message.
                        if (existingMissionMemberIds.Add(member.Id))
                        {
                            _mission.GroupMembers.Add(member);

                            WhiteboardClient.Instance
                                .SendSystemMessage(Core.SettingsManager.ThunderCloudUsername, Core.TextMessage.MembershipChangeText(
                                    member.Id, "to " + _vocab.GetText("Supergroup.Mission") + " '" + _mission.Name + "'", true));
                        }
                    }
                });
            }

            var memberIdsToRemove = _membersToRemove
                .Where(id => id > 0)
                .Distinct()
                .ToList();

            if (memberIdsToRemove.Count > 0)
            {
                var memberIds = string.Join(",", memberIdsToRemove);

                // The remove callback drops every mission entry with a removed id and posts one
                // message per distinct id. If the mission has no list there is nothing local to
                // update.
                _thunderCloudService.RemoveUsersFromMissionAsync(_mission.Id, memberIds, r =>
                {
                    if (!string.IsNullOrEmpty(r.Error))
                    {
                        Logging.Instance.LogError("UpdateMembership()", r.Error);
                        return;
                    }

                    // The removed members are captured before RemoveAll, so they are still
                    // available for the messages.
                    List<GroupMember> removedMembers;
                    if (_mission.GroupMembers == null)
                    {
                        return;
                    }

                    var removeIds = new HashSet<int>(memberIdsToRemove);

                    removedMembers = _mission.GroupMembers
                        .Where(m => removeIds.Contains(m.Id))
                        .GroupBy(m => m.Id)
                        .Select(g => g.First())
                        .ToList();

                    _mission.GroupMembers.RemoveAll(m => removeIds.Contains(m.Id));

                    foreach (var removedMember in removedMembers)
                    {
                        WhiteboardClient.Instance
                            .SendSystemMessage(Core.SettingsManager.ThunderCloudUsername, Core.TextMessage.MembershipChangeText(
                                removedMember.Id, "from " + _vocab.GetText("Supergroup.Mission") + " '" + _mission.Name + "'", false));
                    }
                });
            }
        }

        /// <summary>
        /// Sends all invite ids in one request for the mission and reports success or failure as a
        /// user notification as well as a log entry. An empty list sends nothing.
        /// </summary>
        private void SendGroupInvites(List<int> invites)
        {
            if (invites.Count > 0)
            {
                Logging.Instance.LogInformation($"MoveUsersForm: Sending invites count: {invites.Count}");

                var inviteMemberIds = string.Join(",", invites);

                _thunderCloudService.SendGroupInvitesAsync(inviteMemberIds, _mission.Id, r =>
                {
                    if (!string.IsNullOrEmpty(r.Error))
                    {
                        NotificationManager.Instance.AddNotification(new Notification("Send Invites", "Failed Sending Invites", DateTime.Now));
                        Logging.Instance.LogError("SendGroupInvites()", r.Error);
                        return;
                    }

                    NotificationManager.Instance.AddNotification(new Notification("Send Invites", "Invites sent", DateTime.Now));
                    Logging.Instance.LogInformation("SendGroupInvites() sent oK");
                });
            }
        }

        /// <summary>
        /// Invites go only to members who were not ticked at load. For example, an invite set of
        /// {3, 8} where 8 was ticked at load returns [3]. Unticking and re-ticking a member who was
        /// ticked at load therefore sends no invite.
        /// </summary>
        private List<int> GetInviteIdsToSend()
        {
            var invites = new List<int>();

            foreach (var userId in _membersToInvite)
            {
                if (!_originalTickedInvitables.Contains(userId)) invites.Add(userId);
            }

            return invites;
        }

        /// <summary>
        /// Applies one Name LIKE '%text%' filter to all three sections, then shows either each
        /// section's grid or its label. The label reads "No search results" while text is entered
        /// and "No users" otherwise. Whitespace-only text clears the filters. Filtering hides rows
        /// without changing their ticks, so pending changes survive a search.
        /// </summary>
        private void SearchUserOnTextChanged(object sender, EventArgs e)
        {
            var inputValue = ((TextBox)sender).Text ?? string.Empty;
            var hasInputValue = !string.IsNullOrWhiteSpace(inputValue);

            const string noMembersMessage = "No users in this section";
            const string noResultsMessage = "No search results in this section";

            if (!hasInputValue)
            {
                sharedUsersBt.Filter = string.Empty;
                internalUsersBt.Filter = string.Empty;
                externalUsersBt.Filter = string.Empty;
            }
            else
            {
                // The text is escaped first so quotes and wildcard characters in it are matched
                // literally, instead of ending the string literal or widening the match.
                var escapedInput = EscapeRowFilterLikeValue(inputValue);
                var filterValue = "Name LIKE '%" + escapedInput + "%'";

                sharedUsersBt.Filter = filterValue;
                internalUsersBt.Filter = filterValue;
                externalUsersBt.Filter = filterValue;
            }

            var hasSharedMembers = sharedUsersBt.Count > 0;
            dataGridSharedUsers.Visible = hasSharedMembers;
            searchShUserNotFound.Text = hasInputValue ? noResultsMessage : noMembersMessage;
            searchShUserNotFound.Visible = !hasSharedMembers;

            var hasExternalMembers = externalUsersBt.Count > 0;
            dataGridUsersExternal.Visible = hasExternalMembers;
            searchExtUserNotFound.Text = hasInputValue ? noResultsMessage : noMembersMessage;
            searchExtUserNotFound.Visible = !hasExternalMembers;

            var hasInternalMembers = internalUsersBt.Count > 0;
            dataGridUsersInternal.Visible = hasInternalMembers;
            searchIntUserNotFound.Text = hasInputValue ? noResultsMessage : noMembersMessage;
            searchIntUserNotFound.Visible = !hasInternalMembers;
        }

        /// <summary>
        /// Doubles single quotes for the string literal, then wraps each of [, ], %, * and _ in
        /// brackets so the filter expression reads them as literal characters. For example,
        /// "o'k_1%" becomes "o''k[_]1[%]".
        /// </summary>
        private static string EscapeRowFilterLikeValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return Regex.Replace(value.Replace("'", "''"), @"[\[\]%*_]", "[$0]");
        }

        /// <summary>
        /// The text is updated before the suppression check, so it follows the box even when
        /// CheckBoxSelectAll sets it. On a user change the section is chosen by Tag, and an unknown
        /// or missing tag means internal. Every row is written, which still updates the pending
        /// sets through ColumnChanged, while _suppressFullCheck skips the per-row recheck.
        /// </summary>
        private void SelectAllUsersOnCheckedChanged(object sender, EventArgs e)
        {
            var checkBox = (CheckBox)sender;
            checkBox.Text = checkBox.Checked ? "Deselect All" : "Select All";
            if (_suppressSelectAllHandler) return;

            _suppressFullCheck = true;
            try
            {
                DataTable table;

                if (checkBox.Tag is string tag)
                {
                    switch (tag)
                    {
                        case "SelectAllSharedUsers":
                            table = sharedDataTable;
                            break;
                        case "SelectAllExternalUsers":
                            table = externalDataTable;
                            break;
                        default:
                            table = internalDataTable;
                            break;
                    }
                }
                else
                {
                    table = internalDataTable;
                }

                SelectDeselectTable(table, checkBox.Checked);
            }
            catch (Exception exception)
            {
                Logging.Instance.LogError("MissionMoveUsersForm: select all users", exception);
            }
            finally
            {
                // Cleared in finally, so an exception part way through does not leave later row
                // changes skipping the Select All sync.
                _suppressFullCheck = false;
            }
        }

        /// <summary>
        /// Walks the table rather than the filtered view, so rows hidden by the search are written
        /// too.
        /// </summary>
        private void SelectDeselectTable(DataTable table, bool checkBoxChecked)
        {
            foreach (DataRow supergroupUserRow in table.Rows)
            {
                supergroupUserRow["Selected"] = checkBoxChecked;
            }
        }

        /// <summary>
        /// Unticks every row in the section named by the button's Tag, and "clearSelectionIntUsers"
        /// falls to the internal default. _suppressFullCheck is not set here, so each row change
        /// reruns CheckBoxSelectAll, which unticks that section's box.
        /// </summary>
        private void ClearButtonOnClick(object sender, EventArgs e)
        {
            var button = (RoundedButton)sender;
            DataTable table;

            var tag = button.Tag as string;
            switch (tag)
            {
                case "clearSelectionSharedUsers":
                    table = sharedDataTable;
                    break;
                case "clearSelectionExternalUsers":
                    table = externalDataTable;
                    break;
                default:
                    table = internalDataTable;
                    break;
            }

            SelectDeselectTable(table, false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls in code. The not-found labels, Select All boxes and Clear buttons
        /// come from the helper factories at a fixed height per section: internal, shared, then
        /// external. Handlers for search, Select All, grid dirty state, Save, Cancel and Load are
        /// wired here. Save and Cancel also become the form's Accept and Cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            dataGridUsersInternal = new DataGridView();
            searchUserIcon = new PictureBox();
            searchUser = new TextBox();
            searchUserPanel = new Panel();
            searchIntUserNotFound = CreateMemberNotFoundLabel(172);
            searchShUserNotFound = CreateMemberNotFoundLabel(396);
            searchExtUserNotFound = CreateMemberNotFoundLabel(620);
            selectAllInternalUsers = CreateSelectAllCheckBox(55);
            clearSelectionIntUsers = CreateClearSelectionButton(55, "clearSelectionIntUsers");
            selectAllSharedUsers = CreateSelectAllCheckBox(280);
            clearSelectionSharedUsers = CreateClearSelectionButton(280, "clearSelectionSharedUsers");
            selectAllExternalUsers = CreateSelectAllCheckBox(504);
            clearSelectionExternalUsers = CreateClearSelectionButton(504, "clearSelectionExternalUsers");
            columnHeader1 = new ColumnHeader();
            btnCancel = new Button();
            btnSave = new Button();
            labelMissionGroup = new Label();
            lblOtherMissionGroups = new Label();
            dataGridUsersExternal = new DataGridView();
            lblSharedMissionGroups = new Label();
            dataGridSharedUsers = new DataGridView();
            columnHeader2 = new ColumnHeader();
            SuspendLayout();

            // searchUser
            searchUser.Location = new Point(25, 4);
            searchUser.Size = new Size(307, 13);
            searchUser.BorderStyle = BorderStyle.None;
            searchUser.TextChanged += SearchUserOnTextChanged;

            // searchUserIcon
            searchUserIcon.Location = new Point(3, 3);
            searchUserIcon.Size = new Size(13, 15);
            searchUserIcon.SizeMode = PictureBoxSizeMode.Zoom;
            searchUserIcon.TabIndex = 7;
            searchUserIcon.Image = Properties.Resources.SearchIcon;
            searchUserIcon.Click += (s, args) => searchUser.Focus();

            // searchUserPanel
            searchUserPanel.BackColor = Color.White;
            searchUserPanel.Size = new Size(322, 20);
            searchUserPanel.TabIndex = 8;
            searchUserPanel.Controls.Add(searchUserIcon);
            searchUserPanel.Controls.Add(searchUser);
            searchUserPanel.BorderStyle = BorderStyle.FixedSingle;

            // not found labels
            searchIntUserNotFound.Name = "searchIntUserNotFound";
            searchIntUserNotFound.Visible = false;
            searchShUserNotFound.Name = "searchShUserNotFound";
            searchShUserNotFound.Visible = false;
            searchExtUserNotFound.Name = "searchExtUserNotFound";
            searchExtUserNotFound.Visible = false;

            // select all check boxes
            selectAllInternalUsers.Tag = "SelectAllInternalUsers";
            selectAllSharedUsers.Tag = "SelectAllSharedUsers";
            selectAllExternalUsers.Tag = "SelectAllExternalUsers";
            selectAllInternalUsers.CheckedChanged += SelectAllUsersOnCheckedChanged;
            selectAllSharedUsers.CheckedChanged += SelectAllUsersOnCheckedChanged;
            selectAllExternalUsers.CheckedChanged += SelectAllUsersOnCheckedChanged;

            // dataGridUsersInternal
            dataGridUsersInternal.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            dataGridUsersInternal.BorderStyle = BorderStyle.FixedSingle;
            dataGridUsersInternal.AllowUserToAddRows = false;
            dataGridUsersInternal.AllowUserToDeleteRows = false;
            dataGridUsersInternal.AllowUserToOrderColumns = false;
            dataGridUsersInternal.AllowUserToResizeColumns = false;
            dataGridUsersInternal.AllowUserToResizeRows = false;
            dataGridUsersInternal.AllowDrop = false;
            dataGridUsersInternal.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridUsersInternal.Name = "dataGridUsersInternal";
            dataGridUsersInternal.Size = new Size(320, 180);
            dataGridUsersInternal.TabIndex = 3;
            dataGridUsersInternal.VirtualMode = true;
            dataGridUsersInternal.RowHeadersVisible = false;
            dataGridUsersInternal.ScrollBars = ScrollBars.Both;
            dataGridUsersInternal.ColumnHeadersVisible = false;
            dataGridUsersInternal.CurrentCellDirtyStateChanged += DataGridViewUsersInternal_CurrentCellDirtyStateChanged;

            // columnHeader1
            columnHeader1.Text = "Alias or User name";
            columnHeader1.Width = 280;

            // btnCancel
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(103, 36);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;

            // btnSave
            btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnSave.DialogResult = DialogResult.OK;
            btnSave.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(103, 36);
            btnSave.TabIndex = 0;
            btnSave.Text = "OK";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += btnSave_Click;

            // labelMissionGroup
            labelMissionGroup.AutoSize = true;
            labelMissionGroup.Name = "labelMissionGroup";
            labelMissionGroup.Size = new Size(177, 13);
            labelMissionGroup.TabIndex = 2;
            labelMissionGroup.Text = "Members in current operation group:";

            // lblOtherMissionGroups
            lblOtherMissionGroups.AutoSize = true;
            lblOtherMissionGroups.Name = "lblOtherMissionGroups";
            lblOtherMissionGroups.Size = new Size(233, 13);
            lblOtherMissionGroups.TabIndex = 2;
            lblOtherMissionGroups.Text = "Members in other operation groups (Invite only) :";

            // dataGridUsersExternal
            dataGridUsersExternal.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dataGridUsersExternal.BorderStyle = BorderStyle.FixedSingle;
            dataGridUsersExternal.Name = "dataGridUsersExternal";
            dataGridUsersExternal.Size = new Size(320, 180);
            dataGridUsersExternal.TabIndex = 4;
            dataGridUsersExternal.VirtualMode = true;
            dataGridUsersExternal.RowHeadersVisible = false;
            dataGridUsersExternal.ScrollBars = ScrollBars.Both;
            dataGridUsersExternal.ColumnHeadersVisible = false;
            dataGridUsersExternal.AllowUserToAddRows = false;
            dataGridUsersExternal.AllowUserToDeleteRows = false;
            dataGridUsersExternal.AllowUserToOrderColumns = false;
            dataGridUsersExternal.AllowUserToResizeColumns = false;
            dataGridUsersExternal.AllowUserToResizeRows = false;
            dataGridUsersExternal.AllowDrop = false;
            dataGridUsersExternal.CurrentCellDirtyStateChanged += DataGridViewUsersExternal_CurrentCellDirtyStateChanged;

            // lblSharedMissionGroups
            lblSharedMissionGroups.AutoSize = true;
            lblSharedMissionGroups.Name = "lblSharedMissionGroups";
            lblSharedMissionGroups.Size = new Size(181, 13);
            lblSharedMissionGroups.TabIndex = 5;
            lblSharedMissionGroups.Text = "Members in shared operation groups:";

            // dataGridSharedUsers
            dataGridSharedUsers.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            dataGridSharedUsers.BorderStyle = BorderStyle.FixedSingle;
            dataGridSharedUsers.Name = "dataGridSharedUsers";
            dataGridSharedUsers.Size = new Size(320, 180);
            dataGridSharedUsers.TabIndex = 6;
            dataGridSharedUsers.VirtualMode = true;
            dataGridSharedUsers.RowHeadersVisible = false;
            dataGridSharedUsers.ScrollBars = ScrollBars.Both;
            dataGridSharedUsers.ColumnHeadersVisible = false;
            dataGridSharedUsers.AllowUserToAddRows = false;
            dataGridSharedUsers.AllowUserToDeleteRows = false;
            dataGridSharedUsers.AllowUserToOrderColumns = false;
            dataGridSharedUsers.AllowUserToResizeColumns = false;
            dataGridSharedUsers.AllowUserToResizeRows = false;
            dataGridSharedUsers.AllowDrop = false;
            dataGridSharedUsers.CurrentCellDirtyStateChanged += DataGridViewUsersShared_CurrentCellDirtyStateChanged;

            // grid appearance
            dataGridSharedUsers.ColumnHeadersVisible = false;
            dataGridSharedUsers.RowHeadersVisible = false;
            dataGridSharedUsers.BorderStyle = BorderStyle.None;
            dataGridSharedUsers.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            dataGridUsersExternal.ColumnHeadersVisible = false;
            dataGridUsersExternal.RowHeadersVisible = false;
            dataGridUsersExternal.BorderStyle = BorderStyle.None;
            dataGridUsersExternal.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            dataGridUsersInternal.ColumnHeadersVisible = false;
            dataGridUsersInternal.RowHeadersVisible = false;
            dataGridUsersInternal.BorderStyle = BorderStyle.None;
            dataGridUsersInternal.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;

            // locations
            searchUserPanel.Location = new Point(12, 15);
            dataGridUsersInternal.Location = new Point(12, 82);
            labelMissionGroup.Location = new Point(12, 42);
            lblSharedMissionGroups.Location = new Point(12, 265);
            dataGridSharedUsers.Location = new Point(12, 306);
            lblOtherMissionGroups.Location = new Point(12, 489);
            dataGridUsersExternal.Location = new Point(12, 530);
            btnCancel.Location = new Point(229, 716);
            btnSave.Location = new Point(111, 716);

            // columnHeader2
            columnHeader2.Text = "Alias or User name";
            columnHeader2.Width = 280;

            // MoveUsersForm
            AcceptButton = btnSave;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(344, 761);
            Controls.Add(selectAllInternalUsers);
            Controls.Add(selectAllSharedUsers);
            Controls.Add(selectAllExternalUsers);
            Controls.Add(clearSelectionIntUsers);
            Controls.Add(clearSelectionSharedUsers);
            Controls.Add(clearSelectionExternalUsers);
            Controls.Add(searchUserPanel);
            Controls.Add(searchIntUserNotFound);
            Controls.Add(searchShUserNotFound);
            Controls.Add(searchExtUserNotFound);
            Controls.Add(dataGridSharedUsers);
            Controls.Add(lblSharedMissionGroups);
            Controls.Add(dataGridUsersExternal);
            Controls.Add(lblOtherMissionGroups);
            Controls.Add(labelMissionGroup);
            Controls.Add(btnSave);
            Controls.Add(btnCancel);
            Controls.Add(dataGridUsersInternal);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MoveUsersForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "MoveUsers";
            Load += frmMoveUsers_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Centres the label vertically on heightLoc. For example, a label 20 pixels high at
        /// heightLoc 172 is placed at y = 172 - 10 = 162, using integer halving.
        /// </summary>
        private Label CreateMemberNotFoundLabel(int heightLoc)
        {
            var label = new Label
            {
                Text = "No users in this section",
                AutoSize = true
            };

            var halfHeight = label.Height / 2;
            label.Location = new Point(12, heightLoc - halfHeight);

            return label;
        }

        /// <summary>
        /// Right-aligns the button at x = 332, so a width of 140 puts its left edge at 192. The Tag
        /// later picks the section in ClearButtonOnClick.
        /// </summary>
        private RoundedButton CreateClearSelectionButton(int heightLoc, string tag)
        {
            var button = new RoundedButton
            {
                Tag = tag
            };

            const int buttonWidth = 140;
            button.Width = buttonWidth;
            button.Location = new Point(332 - buttonWidth, heightLoc);
            button.Text = "Clear Selection";
            button.ForeColor = Color.White;
            button.BackColor = Color.FromArgb(15, 158, 213);
            button.Click += ClearButtonOnClick;

            return button;
        }

        /// <summary>
        /// The box sits at the left edge with its tick to the right of its text. Its Tag and
        /// handler are set in InitializeComponent.
        /// </summary>
        private CheckBox CreateSelectAllCheckBox(int heightLoc)
        {
            return new CheckBox
            {
                Width = 90,
                Location = new Point(12, heightLoc),
                Text = "Select All",
                CheckAlign = ContentAlignment.MiddleRight
            };
        }
    }
}
