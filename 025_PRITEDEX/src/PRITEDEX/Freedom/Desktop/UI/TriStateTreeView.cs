using System.Linq;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// A tree of check boxes in which a branch follows its leaves: ticking or unticking a node
    /// does the same to everything below it (each change raising AfterCheck in turn), and a parent is
    /// ticked exactly when all its children are.
    /// </summary>
    public class TriStateTreeView : TreeView
    {
        private bool _cascading;

        public TriStateTreeView()
        {
            CheckBoxes = true;
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (_cascading || e.Action == TreeViewAction.Unknown)
            {
                return;
            }

            _cascading = true;
            try
            {
                SetChildren(e.Node, e.Node.Checked);
                for (var parent = e.Node.Parent; parent != null; parent = parent.Parent)
                {
                    bool all = parent.Nodes.Cast<TreeNode>().All(n => n.Checked);
                    if (parent.Checked != all)
                    {
                        parent.Checked = all;
                    }
                }
            }
            finally
            {
                _cascading = false;
            }
        }

        private static void SetChildren(TreeNode node, bool isChecked)
        {
            foreach (TreeNode child in node.Nodes)
            {
                child.Checked = isChecked;
                SetChildren(child, isChecked);
            }
        }
    }
}
