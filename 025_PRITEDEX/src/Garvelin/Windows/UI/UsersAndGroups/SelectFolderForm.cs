using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Garvelin.Components.ThunderCloud.Client;

namespace Garvelin.Windows.UI.UsersAndGroups
{
    /// <summary>
    /// Picks the folder of a class that an operation is to be moved to, from the supergroup's
    /// folder tree; OK gives the chosen folder in FolderId.
    /// </summary>
    public class SelectFolderForm : Form
    {
        private readonly int _classId;
        private readonly SupergroupMission _mission;
        private readonly TreeView _tree;
        private readonly Button _ok;

        public SelectFolderForm(Supergroup supergroup, int classId, SupergroupMission mission, Action foldersChanged)
        {
            _classId = classId;
            _mission = mission;

            Text = "Move Operation";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 380);

            _tree = new TreeView { Bounds = new Rectangle(10, 10, 300, 320), HideSelection = false };
            _tree.AfterSelect += (s, e) => _ok.Enabled = e.Node != null;
            _ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(150, 342, 75, 26), Enabled = false };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(235, 342, 75, 26) };
            Controls.AddRange(new Control[] { _tree, _ok, cancel });
            AcceptButton = _ok;
            CancelButton = cancel;

            Init(supergroup);
        }

        /// <summary>
        /// The folder chosen, once the dialog closed with OK.
        /// </summary>
        public int FolderId
        {
            get { return _tree.SelectedNode != null ? ((MissionFolder)_tree.SelectedNode.Tag).Id : -1; }
        }

        /// <summary>
        /// Fills the tree with the class's folders, each under its parent; the folder that holds
        /// the operation now is selected.
        /// </summary>
        public void Init(Supergroup supergroup)
        {
            var folders = (supergroup.Folders ?? Enumerable.Empty<MissionFolder>().ToList()).Where(f => f.ClassId == _classId).ToList();
            var current = (supergroup.FolderMissions ?? Enumerable.Empty<MissionFolderMission>().ToList())
                .FirstOrDefault(fm => _mission != null && fm.MissionId == _mission.Id);

            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            foreach (var root in folders.Where(f => !folders.Any(p => p.Id == f.ParentId)))
            {
                _tree.Nodes.Add(CreateNode(root, folders));
            }
            _tree.ExpandAll();
            if (current != null)
            {
                _tree.SelectedNode = _tree.Nodes.Find(current.MissionFolderId.ToString(), true).FirstOrDefault();
            }
            _tree.EndUpdate();
        }

        private static TreeNode CreateNode(MissionFolder folder, System.Collections.Generic.IList<MissionFolder> folders)
        {
            var node = new TreeNode(folder.Name) { Tag = folder, Name = folder.Id.ToString() };
            foreach (var child in folders.Where(f => f.ParentId == folder.Id && f.Id != folder.Id))
            {
                node.Nodes.Add(CreateNode(child, folders));
            }
            return node;
        }
    }
}
