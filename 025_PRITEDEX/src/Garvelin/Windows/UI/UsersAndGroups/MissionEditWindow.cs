/*
 * Dock window for one mission of a supergroup, showing its folder path, its members and buttons
 * that change membership, assets, folder and archive state. Init stores the supergroup and class,
 * fills _classes in the background from the local classes plus classes shared from elsewhere, and
 * then hands PopulateUI to the main-thread dispatcher. PopulateUI rebuilds the member list and
 * decides which buttons are enabled. Each button either opens a dialog or calls the cloud service
 * with a callback behind the busy dialog. After a change the refresh callback receives the
 * mission, and on close it receives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PRITEDEX.Freedom.Service;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Components.ThunderCloud.Client.Extensions;
using Garvelin.ThunderCloud.UI;
using Garvelin.Windows.UI.Notifications;
using WeifenLuo.WinFormsUI.Docking;

namespace Garvelin.Windows.UI.UsersAndGroups
{
    public partial class MissionEditWindow : DockContent
    {
        private readonly DockPanel _parentPanel;
        private readonly int _missionId;
        /// <summary>
        /// Receives the mission after a successful edit and null when the window closes.
        /// </summary>
        private readonly Action<SupergroupMission> _callback_refresh;
        /// <summary>
        /// Maps class Id to class, holding both local and shared classes. Init fills it, PopulateUI
        /// reads it for per-member lookups, and MoveUsersForm receives its values.
        /// </summary>
        private readonly IDictionary<int, ISupergroupClass> _classes;
        private readonly VocabularyService _vocab = VocabularyService.Instance;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        /// <summary>
        /// Context of the thread that built the window. HideBusy and ShowMessageUI run their UI
        /// work through it with Send.
        /// </summary>
        private SynchronizationContext _syncContext;

        private SupergroupMission _mission;
        private Supergroup _supergroup;
        private SupergroupClass _groupClass;

        private readonly IThunderCloudService _thunderCloudService;
        private BusyDialog _busyDialog;
        private SelectFolderForm _selectFolderForm;
        /// <summary>
        /// Topmost ancestor of the dock panel, used as the owner for message boxes and the busy
        /// dialog.
        /// </summary>
        private Control _mainForm;
        /// <summary>
        /// True only while PopulateUI runs; every button handler returns early while it is set.
        /// </summary>
        private bool _isPopulating;

        public SupergroupMission Mission
        {
            get
            {
                return _mission;
            }
        }
        public Supergroup Supergroup
        {
            get
            {
                return _supergroup;
            }
        }
        public bool JumpUp { get; private set; }

        public MissionEditWindow(DockPanel parentPanel, int missionId, Action<SupergroupMission> callback_refresh)
        {
            _thunderCloudService = UIContext.Actx.GetService<IThunderCloudService>(false);
            InitializeComponent();
            _syncContext = SynchronizationContext.Current;
            _classes = new Dictionary<int, ISupergroupClass>();
            _mainThreadDispatcher = UIContext.Actx.GetService<IMainThreadDispatcher>(false);
            _parentPanel = parentPanel;
            _missionId = missionId;
            _callback_refresh = callback_refresh;
            _busyDialog = new BusyDialog(this);
            // Cancel only hides the dialog. ShowBusy replaces this instance before any request is
            // made.
            _busyDialog.CancelClicked += delegate
            {
                _busyDialog.Hide();
            };
            // Walks up the Parent chain to the root control. For example, a panel inside a
            // container inside a form ends at the form.
            Control control = parentPanel;
            while (control.Parent != null)
            {
                control = control.Parent;
            }

            _mainForm = control;
        }

        /// <summary>
        /// Stores the supergroup and class at once, but the class table and the UI are filled later
        /// on a thread-pool task. Until PopulateUI has run, _mission is null and every button
        /// handler returns early.
        /// </summary>
        public void Init(SupergroupClass groupClass, Supergroup supergroup)
        {
            _supergroup = supergroup;
            _groupClass = groupClass;
            Task.Run(async () =>
            {
                try
                {
                    // Deferred query: the adapters are built only when the first foreach below
                    // enumerates it.
                    var supergroupClassResults = supergroup.Classes.Select(supergroupClass => new SupergroupClassAdapter(supergroup, supergroupClass));
                    // This is awaited before _classes is touched. If the request fails, the
                    // exception skips the rebuild, and _classes keeps whatever an earlier Init put
                    // there, or stays empty on the first call.
                    var sharedClasses = await GetSupergroupSharedClassesAsync();
                    var sharedClassAdapters = sharedClasses.Select(sharedClass => new SharedClassAdapter(sharedClass));

                    if (_classes.Any())
                    {
                        _classes.Clear();
                    }

                    // Local classes go in first, so a shared class with the same Id is dropped by
                    // the ContainsKey check below. Duplicate Ids among local classes keep the
                    // first one.
                    foreach (var supergroupClass in supergroupClassResults)
                    {
                        if (!_classes.ContainsKey(supergroupClass.Id))
                        {
                            _classes.Add(supergroupClass.Id, supergroupClass);
                        }
                    }

                    foreach (var sharedClass in sharedClassAdapters)
                    {
                        if (!_classes.ContainsKey(sharedClass.Id))
                        {
                            _classes.Add(sharedClass.Id, sharedClass);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Invoke runs the notification on the window's UI thread, because this catch
                    // runs on the task's thread.
                    Invoke((MethodInvoker)delegate
                    {
                        Notification notification = new Notification("Mission", "Failed to get mission details: " + e.Message, DateTime.Now);
                        NotificationManager.Instance.AddNotification(notification);
                    });
                }

                // Runs after both success and failure, so the UI is rebuilt even when shared
                // classes could not be loaded. The finally block resets _isPopulating even if
                // PopulateUI throws.
                _mainThreadDispatcher.ExecuteOnMainThread(delegate
                {
                    _isPopulating = true;
                    try
                    {
                        PopulateUI();
                    }
                    finally
                    {
                        _isPopulating = false;
                    }

                    // A folder picker still open from btnMove_Click is given the current
                    // supergroup as well.
                    if (_selectFolderForm != null)
                    {
                        _selectFolderForm.Init(_supergroup);
                    }
                });
            });
        }

        private void Mission_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closes any previous busy dialog, then creates a new one without a parent control and
        /// shows it owned by the main form.
        /// </summary>
        private void ShowBusy()
        {
            _busyDialog?.Close();
            _busyDialog = new BusyDialog();
            _busyDialog.CancelClicked += delegate
            {
                _busyDialog.Hide();
            };
            _busyDialog.Show(_mainForm);
            _busyDialog.CenterOnParent();
        }

        /// <summary>
        /// Send blocks until the hide has run on the captured context, so the service callbacks can
        /// call this from whatever thread they run on.
        /// </summary>
        private void HideBusy()
        {
            _syncContext.Send(delegate
            {
                _busyDialog?.Hide();
            }, null);
        }

        private void ShowMessageUI(string text, string caption)
        {
            _syncContext.Send(delegate
            {
                MessageBox.Show(_mainForm, text, caption);
            }, null);
        }

        /// <summary>
        /// Rebuilds the window from _supergroup: it finds the mission, works out its folder state,
        /// lists its members and enables the buttons that fit that state. All seven buttons are
        /// disabled first, so every early return leaves them off.
        /// </summary>
        private void PopulateUI()
        {
            btnAddNewMember.Enabled = false;
            btnAddAllMembers.Enabled = false;
            btnRemoveAllMembers.Enabled = false;
            btnArchive.Enabled = false;
            btnRestore.Enabled = false;
            btnMove.Enabled = false;
            btnAddRemoveAssets.Enabled = false;

            // If the mission id is no longer present in the supergroup, _mission is null and the
            // buttons stay disabled.
            _mission = _supergroup.Missions.Where(x => x.Id == _missionId).FirstOrDefault();
            if (_mission == null)
            {
                return;
            }
            TabText = "Operation [" + _groupClass.Name + "]";
            MissionFolderMission missionFolderMission = _supergroup.FolderMissions.Where(x => x.MissionId == _mission.Id).FirstOrDefault();
            // isUnfiled is true when the mission sits in no folder; isInArchivedFolder is true when
            // any folder on its ancestor chain is archived.
            bool isUnfiled = missionFolderMission == null;
            bool isInArchivedFolder = false;
            if (!isUnfiled)
            {
                int folderId = missionFolderMission.MissionFolderId;
                // Walks from the mission's folder up through ParentId until it reaches -1 or an id
                // missing from Folders. For example, folder 7 whose parent 3 is archived, with 3's
                // parent being -1, sets isInArchivedFolder to true.
                while (folderId != -1)
                {
                    MissionFolder ancestorFolder = _supergroup.Folders.Where(x => x.Id == folderId).FirstOrDefault();
                    if (ancestorFolder == null)
                    {
                        break;
                    }

                    // The parent id is read before the archive check, so the walk continues past
                    // an archived folder, and the flag stays true once set.
                    folderId = ancestorFolder.ParentId;
                    if (ancestorFolder.IsArchive)
                    {
                        isInArchivedFolder = true;
                    }
                }
            }

            if (!isUnfiled)
            {
                MissionFolder missionFolder = _supergroup.Folders.Where(f => f.Id == missionFolderMission.MissionFolderId).FirstOrDefault();
                // A folder id with no matching folder gives an empty path.
                string folderPath = missionFolder != null ? _supergroup.GetFolderPath(missionFolder.Id) : string.Empty;
                txtFolderName.Text = folderPath;
                Text = "Operation '" + _mission.Name + "'";
            }
            else
            {
                txtFolderName.Text = string.Empty;
                Text = "Operation '" + _mission.Name + "'";
            }

            // The header shows the mission's member count and uses the vocabulary text for the
            // mission term.
            lblMembers.Text = string.Format("{0} Members in {1}: '{2}'", _mission.GroupMembers.Count, _vocab.GetText("Supergroup.Mission"), _mission.Name);
            listControlMembers.FlowLayout.Controls.Clear();
            // Layout is suspended after the old rows are cleared and resumed only after all new
            // rows are added.
            listControlMembers.FlowLayout.SuspendLayout();
            // Maps each user id to the first mission, in Missions order, whose GroupMembers
            // include that user. GroupBy with First drops later missions for the same user, and
            // null mission or member lists count as empty.
            Dictionary<int, SupergroupMission> missionByUserId = (_supergroup.Missions ?? new List<SupergroupMission>()).SelectMany(mission =>
                (mission.GroupMembers ?? new List<GroupMember>()).Select(member => new { Id = member.Id, Mission = mission })
            ).GroupBy(x => x.Id).ToDictionary(g => g.Key, g => g.First().Mission);
            // Rows are ordered by the same alias-or-username text that each row displays.
            GroupMember[] sortedMembers = _mission.GroupMembers.OrderBy(m => m.GetAliasOrUsername()).ToArray();
            for (int i = 0; i < sortedMembers.Length; i++)
            {
                GroupMember member = sortedMembers[i];
                ISupergroupClass originClass = null;
                // A member whose ClassId is not in _classes keeps originClass null.
                // GetClassMissionName and the click handler then treat that member as a plain
                // local member.
                _classes.TryGetValue(member.ClassId, out originClass);
                string classMissionName = GetClassMissionName(member, originClass, missionByUserId);
                UserPropertiesControl userPropertiesControl = new UserPropertiesControl(member.GetAliasOrUsername(), member.Name, classMissionName, member.Superuser);
                // originClass and member are declared inside the loop, so each row's handler sees
                // its own values. Shared members only get a warning. Other members open
                // EditUserForm on a left click, and an OK result triggers a refresh.
                userPropertiesControl.Click += delegate (object s, EventArgs ea)
                {
                    if (originClass != null && originClass.IsShared)
                    {
                        MessageBox.Show("Shared users cannot be edited!", "Shared user warning");
                    }
                    else if (((MouseEventArgs)ea).Button == MouseButtons.Left && new EditUserForm(_supergroup, member).ShowDialog() == DialogResult.OK)
                    {
                        _callback_refresh(_mission);
                    }
                };
                listControlMembers.FlowLayout.Controls.Add(userPropertiesControl);
            }

            listControlMembers.FlowLayout.ResumeLayout();
            // In an archived folder only Restore is turned on, and the method returns before any
            // other button is enabled.
            if (isInArchivedFolder)
            {
                if (!isUnfiled)
                {
                    btnRestore.Enabled = true;
                }

                return;
            }

            // Move is enabled for every mission outside an archived folder, unfiled ones included.
            // Archive also needs a folder and zero members, so a filed mission with 2 members
            // leaves Archive off.
            btnMove.Enabled = true;
            if (!isUnfiled && _mission.GroupMembers.Count == 0)
            {
                btnArchive.Enabled = true;
            }

            btnAddNewMember.Enabled = true;
            btnAddAllMembers.Enabled = true;
            btnRemoveAllMembers.Enabled = true;
            btnAddRemoveAssets.Enabled = true;
        }

        /// <summary>
        /// Each handler starts with this guard, so nothing happens while PopulateUI runs or before
        /// a mission has been found.
        /// </summary>
        private void btnAddNewMember_Click(object sender, EventArgs e)
        {
            if (_isPopulating || _mission == null)
            {
                return;
            }

            // The dialog receives every known class, local and shared. A refresh follows only an
            // OK result, and the using block disposes the form either way.
            using (MoveUsersForm moveUsersForm = new MoveUsersForm(_supergroup, _groupClass, _mission, _classes.Values))
            {
                if (moveUsersForm.ShowDialog() == DialogResult.OK)
                {
                    _callback_refresh(_mission);
                }
            }
        }

        /// <summary>
        /// The assets dialog is given _mission, and only an OK result triggers a refresh.
        /// </summary>
        private void btnAddRemoveAssets_Click(object sender, EventArgs e)
        {
            if (_isPopulating || _mission == null)
            {
                return;
            }

            using (ManageOperationAssetsForm manageOperationAssetsForm = new ManageOperationAssetsForm(_mission))
            {
                if (manageOperationAssetsForm.ShowDialog() == DialogResult.OK)
                {
                    _callback_refresh(_mission);
                }
            }
        }

        /// <summary>
        /// After a Yes, this asks the service to add all users. On success it sets the local member
        /// list to the supergroup members of the window's class, then refreshes.
        /// </summary>
        private void btnAddAllMembers_Click(object sender, EventArgs e)
        {
            if (_isPopulating || _mission == null)
            {
                return;
            }

            if (MessageBox.Show(
                _mainForm,
                "Are you sure you want to add all members to " + _vocab.GetText("Supergroup.Mission") + " : '" + _mission.Name + "'?",
                "Add All Members",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question
                ) == DialogResult.Yes)
            {
                // HideBusy runs first in each callback, so the busy dialog goes away on both
                // success and error.
                ShowBusy();
                _thunderCloudService.AddAllUsersToMissionAsync(_mission.Id, delegate (ThunderCloudResponse response)
                {
                    HideBusy();
                    if (string.IsNullOrEmpty(response.Error))
                    {
                        _mission.GroupMembers = new List<GroupMember>(_supergroup.GroupMembers.Where(x => x.ClassId == _groupClass.Id));
                        _callback_refresh(_mission);
                    }
                    else
                    {
                        Notification notification = new Notification("Mission " + _mission.Name, "Failed to add all members to " + _vocab.GetText("Supergroup.Mission") + " : '" + _mission.Name + "' " + response.Error, DateTime.Now);
                        NotificationManager.Instance.AddNotification(notification);
                    }
                });
            }
        }

        /// <summary>
        /// Unlike adding, a successful removal leaves _mission.GroupMembers as it is and only runs
        /// the refresh callback.
        /// </summary>
        private void btnRemoveAllMembers_Click(object sender, EventArgs e)
        {
            if (_isPopulating || _mission == null)
            {
                return;
            }

            if (MessageBox.Show(_mainForm, "Are you sure to Remove all members from " + _vocab.GetText("Supergroup.Mission") + " : " + _mission.Name + "?", "Remove All Members", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                ShowBusy();
                _thunderCloudService.RemoveAllUsersFromMissionAsync(_mission.Id, delegate (ThunderCloudResponse response)
                {
                    HideBusy();
                    if (string.IsNullOrEmpty(response.Error))
                    {
                        _callback_refresh(_mission);
                    }
                    else
                    {
                        Notification notification = new Notification(_vocab.GetText("Supergroup.Mission") + " " + _mission.Name, "Failed to remove all members from " + _vocab.GetText("Supergroup.Mission") + ": '" + _mission.Name + "' " + response.Error, DateTime.Now);
                        NotificationManager.Instance.AddNotification(notification);
                    }
                });
            }
        }

        /// <summary>
        /// Opens the folder picker and keeps it in _selectFolderForm while it is open, so an Init
        /// that finishes meanwhile can update it. The picker's own callback also refreshes. On OK,
        /// the mission is moved to the chosen FolderId for the window's class.
        /// </summary>
        private void btnMove_Click(object sender, EventArgs e)
        {
            if (_isPopulating || _mission == null)
            {
                return;
            }

            SelectFolderForm selectFolderForm = new SelectFolderForm(_supergroup, _groupClass.Id, _mission, delegate
            {
                _callback_refresh(_mission);
            });
            _selectFolderForm = selectFolderForm;
            if (selectFolderForm.ShowDialog() == DialogResult.OK)
            {
                _selectFolderForm = null;
                ShowBusy();
                _thunderCloudService.SetFolderForMissionAsync(selectFolderForm.FolderId, _groupClass.Id, _mission.Id, delegate (ThunderCloudResponse r)
                {
                    HideBusy();
                    if (!string.IsNullOrEmpty(r.Error))
                    {
                        Logging.Instance.LogError("btnMove_Click()", r.Error);
                        ShowMessageUI(r.Error, "Move Operation");
                    }
                    else
                    {
                        ShowMessageUI("Operation moved successfully.", "Move Operation");
                        _callback_refresh(_mission);
                    }
                });
            }

            // Cleared on every path, so a later Init does not call Init on a picker that has
            // closed.
            _selectFolderForm = null;
        }

        /// <summary>
        /// Archive and Restore send the class id and mission id. On error the message is logged and
        /// shown; on success a confirmation is shown before the refresh.
        /// </summary>
        private void btnArchive_Click(object sender, EventArgs e)
        {
            if (_isPopulating || _mission == null)
            {
                return;
            }

            if (MessageBox.Show(_mainForm, "Are you sure you want to archive '" + _mission.Name + "'?", "Archive", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                ShowBusy();
                _thunderCloudService.ArchiveMissionAsync(_groupClass.Id, _mission.Id, delegate (ThunderCloudResponse r)
                {
                    HideBusy();
                    if (!string.IsNullOrEmpty(r.Error))
                    {
                        Logging.Instance.LogError("btnArchive_Click", r.Error);
                        ShowMessageUI(r.Error, "Archive Operation");
                    }
                    else
                    {
                        ShowMessageUI("Operation archived successfully.", "Archive Operation");
                        _callback_refresh(_mission);
                    }
                });
            }
        }

        private void btnRestore_Click(object sender, EventArgs e)
        {
            if (_isPopulating || _mission == null)
            {
                return;
            }

            if (MessageBox.Show(_mainForm, "Are you sure you want to restore '" + _mission.Name + "'?", "Restore", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                ShowBusy();
                _thunderCloudService.RestoreMissionAsync(_groupClass.Id, _mission.Id, delegate (ThunderCloudResponse r)
                {
                    HideBusy();
                    if (!string.IsNullOrEmpty(r.Error))
                    {
                        Logging.Instance.LogError("btnRestore_Click", r.Error);
                        ShowMessageUI(r.Error, "Restore Operation");
                    }
                    else
                    {
                        ShowMessageUI("Operation restored successfully.", "Restore Operation");
                        _callback_refresh(_mission);
                    }
                });
            }
        }

        /// <summary>
        /// Builds the mission label for a member row from the first mission that lists the member.
        /// It is empty when there is none and the plain mission name when the class is unknown.
        /// Shared classes get a "Shared from" label. Otherwise the name is prefixed with the class
        /// name unless the member's class is that mission's DefaultClassId.
        /// </summary>
        private static string GetClassMissionName(GroupMember member, ISupergroupClass originClass, IReadOnlyDictionary<int, SupergroupMission> missionByUserId)
        {
            // TryGetValue leaves missionForUser null for a user who is in no mission.
            missionByUserId.TryGetValue(member.Id, out var missionForUser);

            if (missionForUser == null)
            {
                return string.Empty;
            }
            if (originClass == null)
            {
                return missionForUser.Name;
            }
            if (originClass.IsShared)
            {
                // For example, supergroup "North", class "Blue" and mission "Recon" give Shared
                // from 'North','Blue':Recon.
                return "Shared from '" + originClass.SupergroupName + "','" + originClass.Name + "':" + missionForUser.Name;
            }
            // For example, a member of class "Alpha" with ClassId 5, in mission "Recon" whose
            // DefaultClassId is 2, gives "Alpha:Recon".
            if (missionForUser.DefaultClassId != member.ClassId)
            {
                return originClass.Name + ":" + missionForUser.Name;
            }
            return missionForUser.Name;
        }

        private void MissionEditWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Null, unlike the mission passed after edits, marks that the window has closed.
            _callback_refresh(null);
        }

        /// <summary>
        /// Turns the callback-based service call into a Task that Init can await. A response
        /// without an error completes it with SharedClasses, or with an empty list when that is
        /// null. A null response or any error faults it with a message that carries the error text.
        /// </summary>
        private Task<IEnumerable<SharedClass>> GetSupergroupSharedClassesAsync()
        {
            TaskCompletionSource<IEnumerable<SharedClass>> taskCompletionSource = new TaskCompletionSource<IEnumerable<SharedClass>>();
            _thunderCloudService.GetSupergroupSharedClassesAsync(delegate (ThunderCloudResponse response)
            {
                if (response != null && string.IsNullOrEmpty(response.Error))
                {
                    taskCompletionSource.SetResult(response.SharedClasses ?? new List<SharedClass>());
                }
                else
                {
                    taskCompletionSource.SetException(new Exception("IThunderCloudService.GetSupergroupSharedClassesAsync request failed: " + response?.Error));
                }
            });
            // The task is returned before the callback runs and completes whenever the service
            // invokes the callback.
            return taskCompletionSource.Task;
        }
    }
}
