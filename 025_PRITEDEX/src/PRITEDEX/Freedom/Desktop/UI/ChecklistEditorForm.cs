/*
 * Shows the first section of a checklist as an editable grid and saves the whole checklist through
 * the manager after each cell edit. The grid is bound to a BindingList that wraps that section's
 * item list, so edits and items added with the button go straight into the checklist's own list.
 * Column widths are set once the form is shown.
 */
using Garvelin.Checklists;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
	public class ChecklistEditorForm : Form
	{
		private IContainer components;
		private DataGridView _dataGridView;

		readonly Checklist _checklist;
		readonly ChecklistManager _checklistManager;
		readonly BindingList<ChecklistItem> _bindingList;

		public ChecklistEditorForm()
		{
			InitializeComponent();

			// Column sizing waits for Shown rather than running here, so that the columns
			// generated from the data source exist by then.
			Shown += ChecklistEditorForm_Shown;
		}

		void ChecklistEditorForm_Shown(object sender, EventArgs e)
		{
			ResizeGridColumns();
		}

		public ChecklistEditorForm(ChecklistManager checklistManager, Checklist checklist)
			: this()
		{
			_checklistManager = checklistManager;
			_checklist = checklist;

			// The binding below reads Sections[0], so a checklist with no sections gets an empty
			// one first.
			if (checklist.Sections.Count == 0)
			{
				checklist.Sections.Add(new ChecklistSection());
			}

			_dataGridView.CellValueChanged += _dataGridView_CellValueChanged;

			// BindingList wraps the given list rather than copying it, so grid changes alter the
			// checklist itself.
			_bindingList = new BindingList<ChecklistItem>(checklist.Sections[0].Items);

			_dataGridView.DataSource = _bindingList;

			// Mono's grid throws as its new row is committed, so items are added by a button.
			_dataGridView.AllowUserToAddRows = false;
			var addItem = new Button { Name = "_btnAddItem", Text = "Add item", Dock = DockStyle.Bottom };
			addItem.Click += (s, e) => _bindingList.AddNew();
			Controls.Add(addItem);
		}

		/// <summary>
		/// The columns share the grid's width, so their text shows (Mono measures their cells as
		/// 5 px wide).
		/// </summary>
		void ResizeGridColumns()
		{
			foreach (DataGridViewColumn column in _dataGridView.Columns)
			{
				column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			}
		}

		/// <summary>
		/// Any changed cell saves the entire checklist, not just the edited item.
		/// </summary>
		void _dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			_checklistManager.SaveChecklist(_checklist);
		}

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
			this._dataGridView = new System.Windows.Forms.DataGridView();
			((System.ComponentModel.ISupportInitialize)(this._dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// _dataGridView
			// 
			this._dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this._dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this._dataGridView.Location = new System.Drawing.Point(0, 0);
			this._dataGridView.Name = "_dataGridView";
			this._dataGridView.Size = new System.Drawing.Size(582, 421);
			this._dataGridView.TabIndex = 0;
			// 
			// ChecklistEditorForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(582, 421);
			this.Controls.Add(this._dataGridView);
			this.Name = "ChecklistEditorForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Checklist Editor Form";
			((System.ComponentModel.ISupportInitialize)(this._dataGridView)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
