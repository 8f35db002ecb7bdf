/*
 * Shows the saved route plan files as a pick dialog with two columns, file name without extension
 * and last-write date. The constructor fills the list once from
 * RoutePlanManager.SavedRoutePlanners and keeps each full path in its row's Tag. Open,
 * double-click and the Enter key (through AcceptButton) all go through OpenSelectedRoutePlan,
 * which copies that Tag into SelectedRoutePlanPath and closes with OK. Delete asks for
 * confirmation, then removes both the file and its row.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PRITEDEX.Freedom.RoutePlanning;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
using Garvelin.Desktop.Controls;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class OpenRoutePlanForm : GarvelinTitledForm
    {
        #region Private Members

        /// <summary>
        /// Read once at construction; deleting a row updates the list view but not this array.
        /// </summary>
        private readonly string[] _savedRoutePlans;

        private System.ComponentModel.IContainer components;
        private Panel _buttonsPanel;
        private Panel panel2;
        private GarvelinButton _btnCancel;
        private GarvelinButton _btnOpen;
        private GarvelinListView _listView;
        private ColumnHeader _routePlanTitleColumnHeader;
        private Panel panel1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private Button _btnDelete;

        #endregion

        #region Constructors

        public OpenRoutePlanForm()
        {
            InitializeComponent();

            _savedRoutePlans = RoutePlanManager.SavedRoutePlanners;

            // Localise column text
            _listView.Columns[0].Text = PRITEDEX.Freedom.Service.VocabularyService.Instance.GetText("OpenRoutePlanForm.RoutePlanTitle");
            // Columns 0 and 1 are the two headers added in InitializeComponent, so this must run
            // after it.
            _listView.Columns[1].Text = PRITEDEX.Freedom.Service.VocabularyService.Instance.GetText("OpenRoutePlanForm.RoutePlanDateModified");

            for (int i = 0; i < _savedRoutePlans.Length; i++)
            {
                string filePath = _savedRoutePlans[i];

                // The two strings fill the two columns in order, so this array must stay in step
                // with the column headers.
                ListViewItem listItem = new ListViewItem(new string[] { Path.GetFileNameWithoutExtension(filePath), File.GetLastWriteTime(filePath).ToShortDateString() })
                {
                    // Keeps the full path, so open and delete never rebuild it from the displayed
                    // name.
                    Tag = filePath
                };

                _listView.Items.Add(listItem);
            }
        }

        #endregion

        #region Private Methods

        private void _btnOpen_Click(object sender, EventArgs e)
        {
            OpenSelectedRoutePlan();
        }

        private void OpenSelectedRoutePlan()
        {
            // With nothing selected this does nothing and the dialog stays open; with several rows
            // selected only the first counts.
            if (_listView.SelectedItems.Count > 0)
            {
                SelectedRoutePlanPath = (string)_listView.SelectedItems[0].Tag;

                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void _btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Stays null unless a row was chosen and the dialog closed with OK.
        /// </summary>
        public string SelectedRoutePlanPath { get; private set; }

        #endregion

        private void _listView_DoubleClick(object sender, EventArgs e)
        {
            OpenSelectedRoutePlan();
        }

        private void _btnDelete_Click(object sender, EventArgs e)
        {
            if (_listView.SelectedItems.Count > 0)
            {
                if (GarvelinMessageBox.Show("OpenRoutePlanForm.ConfirmDeletion", MessageBoxButtons.OKCancel) == DialogResult.OK)
                { 
                    string filePath = (string) _listView.SelectedItems[0].Tag;

                    if (filePath != null)
                    {
                        // The file is deleted before its row is removed, so if File.Delete throws,
                        // the row stays in the list.
                        File.Delete(filePath);
                        _listView.Items.Remove(_listView.SelectedItems[0]);
                    }
                }
            }
        }

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            _buttonsPanel = new Panel();
            _btnDelete = new Button();
            _btnOpen = new GarvelinButton();
            panel1 = new Panel();
            _btnCancel = new GarvelinButton();
            panel2 = new Panel();
            _listView = new GarvelinListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            _routePlanTitleColumnHeader = new ColumnHeader();
            _buttonsPanel.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // _buttonsPanel
            // 
            _buttonsPanel.Controls.Add(_btnDelete);
            _buttonsPanel.Controls.Add(_btnOpen);
            _buttonsPanel.Controls.Add(panel1);
            _buttonsPanel.Controls.Add(_btnCancel);
            _buttonsPanel.Dock = DockStyle.Bottom;
            _buttonsPanel.Location = new Point(0, 359);
            _buttonsPanel.Name = "_buttonsPanel";
            _buttonsPanel.Padding = new Padding(5);
            _buttonsPanel.Size = new Size(497, 35);
            _buttonsPanel.TabIndex = 0;
            // 
            // _btnDelete
            // 
            _btnDelete.Dock = DockStyle.Left;
            _btnDelete.Location = new Point(5, 5);
            _btnDelete.Name = "_btnDelete";
            _btnDelete.Size = new Size(75, 25);
            _btnDelete.TabIndex = 3;
            _btnDelete.Text = "Delete";
            _btnDelete.UseVisualStyleBackColor = true;
            _btnDelete.Click += new EventHandler(_btnDelete_Click);
            // 
            // _btnOpen
            // 
            _btnOpen.BackColor = Color.FromArgb(234, 234, 239);
            _btnOpen.Dock = DockStyle.Right;
            _btnOpen.FlatStyle = FlatStyle.System;
            _btnOpen.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _btnOpen.ForeColor = SystemColors.WindowText;
            _btnOpen.Location = new Point(330, 5);
            _btnOpen.Name = "_btnOpen";
            _btnOpen.Size = new Size(78, 25);
            _btnOpen.TabIndex = 0;
            _btnOpen.Text = "Open";
            _btnOpen.UseVisualStyleBackColor = false;
            _btnOpen.Click += new EventHandler(_btnOpen_Click);
            // 
            // panel1
            // 
            panel1.Dock = DockStyle.Right;
            panel1.Location = new Point(408, 5);
            panel1.Name = "panel1";
            panel1.Size = new Size(6, 25);
            panel1.TabIndex = 2;
            // 
            // _btnCancel
            // 
            _btnCancel.BackColor = Color.FromArgb(234, 234, 239);
            _btnCancel.DialogResult = DialogResult.Cancel;
            _btnCancel.Dock = DockStyle.Right;
            _btnCancel.FlatStyle = FlatStyle.System;
            _btnCancel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _btnCancel.ForeColor = SystemColors.WindowText;
            _btnCancel.Location = new Point(414, 5);
            _btnCancel.Name = "_btnCancel";
            _btnCancel.Padding = new Padding(0, 0, 5, 0);
            _btnCancel.Size = new Size(78, 25);
            _btnCancel.TabIndex = 1;
            _btnCancel.Text = "Cancel";
            _btnCancel.UseVisualStyleBackColor = false;
            _btnCancel.Click += new EventHandler(_btnCancel_Click);
            // 
            // panel2
            // 
            panel2.Controls.Add(_listView);
            panel2.Dock = DockStyle.Fill;
            panel2.Location = new Point(0, 0);
            panel2.Name = "panel2";
            panel2.Size = new Size(497, 359);
            panel2.TabIndex = 1;
            // 
            // _listView
            // 
            _listView.BackColor = SystemColors.Window;
            _listView.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
            _listView.Dock = DockStyle.Fill;
            _listView.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _listView.ForeColor = SystemColors.WindowText;
            _listView.Location = new Point(0, 0);
            _listView.Name = "_listView";
            _listView.Size = new Size(497, 359);
            _listView.TabIndex = 0;
            _listView.UseCompatibleStateImageBehavior = false;
            _listView.View = View.Details;
            _listView.DoubleClick += new EventHandler(_listView_DoubleClick);
            // 
            // columnHeader1
            // 
            columnHeader1.Width = 300;
            // 
            // columnHeader2
            // 
            columnHeader2.Width = 100;
            // 
            // _routePlanTitleColumnHeader
            // 
            _routePlanTitleColumnHeader.Text = "Title";
            _routePlanTitleColumnHeader.Width = 400;
            // 
            // OpenRoutePlanForm
            // 
            AcceptButton = _btnOpen;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = _btnCancel;
            ClientSize = new Size(497, 394);
            ControlBox = false;
            Controls.Add(panel2);
            Controls.Add(_buttonsPanel);
            FormBorderStyle = FormBorderStyle.Sizable;
            Name = "OpenRoutePlanForm";
            Text = "Open Saved Route Plan";
            Controls.SetChildIndex(_buttonsPanel, 0);
            Controls.SetChildIndex(panel2, 0);
            _buttonsPanel.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
