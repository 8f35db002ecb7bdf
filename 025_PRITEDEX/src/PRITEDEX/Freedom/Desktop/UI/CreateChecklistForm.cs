/*
 * Lists the saved checklists in a tree and lets the user create, edit and delete them through one
 * ChecklistManager built on the configured checklist directory. The tree has one root node at
 * level 0, with one child per checklist name at level 1. Clicking a child records its name for
 * deletion, and double-clicking it opens the editor. Populate rebuilds the whole tree and runs
 * again after each create or delete, so the list stays current.
 */
using Garvelin.Checklists;
using Garvelin.Desktop.Controls;
using PRITEDEX.Freedom.Settings;
using System;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
	public class CreateChecklistForm : Form
	{
		private readonly ChecklistManager _checklistManager;
		private string _selectedChecklistName;
		private System.ComponentModel.IContainer components;
		private ToolStrip toolStrip1;
		private ToolStripButton _addChecklistToolStripButton;
		private ToolStripButton _deleteChecklistToolStripButton;
		private TreeView _treeView;
		private Label label1;

		public CreateChecklistForm()
		{
			InitializeComponent();

			_checklistManager = new ChecklistManager(SystemSettings.Current.ChecklistDirectory);

			_treeView.NodeMouseClick += _treeView_NodeMouseClick;
			_treeView.NodeMouseDoubleClick += _treeView_NodeMouseDoubleClick;

			Populate();
		}

		void _treeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// Checking for level 1 skips the root node, whose text is not a checklist name.
			if (e.Node.Level == 1)
			{
				using (var form = new ChecklistEditorForm(_checklistManager, _checklistManager.GetChecklist(e.Node.Text)))
				{
					form.ShowDialog();
				}
			}
		}

		void _treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			Console.WriteLine("{0} - {1}", e.Node.Text, e.Node.Level);

			if (e.Node.Level == 1)
				_selectedChecklistName = e.Node.Text;
		}

		/// <summary>
		/// Clears and rebuilds the tree, so repeated calls do not duplicate nodes.
		/// </summary>
		void Populate()
		{
			_treeView.Nodes.Clear();

			var parentNode = new TreeNode("Checklists");
			_treeView.Nodes.Add(parentNode);

			foreach (var name in _checklistManager.GetChecklistNames())
			{
				var node = new TreeNode(name);
				parentNode.Nodes.Add(node);
			}

			_treeView.ExpandAll();
		}

		#region Toolbar

		void _addChecklistToolStripButton_Click(object sender, EventArgs e)
		{
			// The callback receives the entered title. Nothing here saves the new checklist; the
			// editor saves it when a cell value changes.
			SingleValueEntryForm.Show("Checklist Name", "Enter checklist name", "", title =>
			{
				var checklist = new Checklist
				{
					Title = title
				};

				using (var form = new ChecklistEditorForm(_checklistManager, checklist))
				{
					form.ShowDialog();
				}

				Populate();
			});
		}

		void _deleteChecklistToolStripButton_Click(object sender, EventArgs e)
		{
			// If no checklist is found for the recorded name, the user is asked to select one
			// instead.
			var checklist = _checklistManager.GetChecklist(_selectedChecklistName);

			if (checklist != null)
			{
				if (MessageBox.Show(this, "Would you like to delete '" + checklist.Title + "'?", "Delete checklist", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					_checklistManager.DeleteChecklist(checklist);
					Populate();
				}
			}
			else
			{
				MessageBox.Show(this, "Please select a checklist to delete.");
			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._addChecklistToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._deleteChecklistToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._treeView = new System.Windows.Forms.TreeView();
            this.label1 = new System.Windows.Forms.Label();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._addChecklistToolStripButton,
            this._deleteChecklistToolStripButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(431, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // _addChecklistToolStripButton
            // 
            this._addChecklistToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._addChecklistToolStripButton.Image = global::Garvelin.Windows.UI.Properties.Resources.Document;
            this._addChecklistToolStripButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._addChecklistToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._addChecklistToolStripButton.Name = "_addChecklistToolStripButton";
            this._addChecklistToolStripButton.Size = new System.Drawing.Size(86, 22);
            this._addChecklistToolStripButton.Text = "New Checklist";
            this._addChecklistToolStripButton.ToolTipText = "Create New Checklist";
            this._addChecklistToolStripButton.Click += new System.EventHandler(this._addChecklistToolStripButton_Click);
            // 
            // _deleteChecklistToolStripButton
            // 
            this._deleteChecklistToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._deleteChecklistToolStripButton.Image = global::Garvelin.Windows.UI.Properties.Resources.delete;
            this._deleteChecklistToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._deleteChecklistToolStripButton.Name = "_deleteChecklistToolStripButton";
            this._deleteChecklistToolStripButton.Size = new System.Drawing.Size(44, 22);
            this._deleteChecklistToolStripButton.Text = "Delete";
            this._deleteChecklistToolStripButton.ToolTipText = "Delete selected checklist";
            this._deleteChecklistToolStripButton.Click += new System.EventHandler(this._deleteChecklistToolStripButton_Click);
            // 
            // _treeView
            // 
            this._treeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._treeView.Location = new System.Drawing.Point(0, 25);
            this._treeView.Name = "_treeView";
            this._treeView.Size = new System.Drawing.Size(431, 383);
            this._treeView.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 421);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(198, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Note: double click any checklist to edit it";
            // 
            // CreateChecklistForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(431, 446);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._treeView);
            this.Controls.Add(this.toolStrip1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateChecklistForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Checklists Form";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
	}
}
