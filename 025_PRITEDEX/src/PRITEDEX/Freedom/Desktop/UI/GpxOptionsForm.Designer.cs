#pragma warning disable CS1591, SA1600

namespace PRITEDEX.Freedom.Desktop.UI
{
    partial class GpxOptionsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            _buttonPanel = new System.Windows.Forms.Panel();
            _btnExport = new Garvelin.Desktop.Controls.GarvelinButton();
            panel1 = new System.Windows.Forms.Panel();
            _btnCancel = new Garvelin.Desktop.Controls.GarvelinButton();
            _mainPanel = new System.Windows.Forms.Panel();
            _splitContainer = new System.Windows.Forms.SplitContainer();
            _clbRoutes = new System.Windows.Forms.CheckedListBox();
            _lblRoutes = new Garvelin.Desktop.Controls.GarvelinLabel();
            _clbFlightLogs = new System.Windows.Forms.CheckedListBox();
            _lblFlightLogs = new Garvelin.Desktop.Controls.GarvelinLabel();
            _descriptionPanel = new System.Windows.Forms.Panel();
            _lblDescription = new Garvelin.Desktop.Controls.GarvelinLabel();
            _buttonPanel.SuspendLayout();
            _mainPanel.SuspendLayout();
            _splitContainer.Panel1.SuspendLayout();
            _splitContainer.Panel2.SuspendLayout();
            _splitContainer.SuspendLayout();
            _descriptionPanel.SuspendLayout();
            SuspendLayout();
            // 
            // _buttonPanel
            // 
            _buttonPanel.Controls.Add(_btnExport);
            _buttonPanel.Controls.Add(panel1);
            _buttonPanel.Controls.Add(_btnCancel);
            _buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            _buttonPanel.Location = new System.Drawing.Point(0, 358);
            _buttonPanel.Name = "_buttonPanel";
            _buttonPanel.Padding = new System.Windows.Forms.Padding(6);
            _buttonPanel.Size = new System.Drawing.Size(483, 36);
            _buttonPanel.TabIndex = 1;
            // 
            // _btnExport
            // 
            _btnExport.BackColor = System.Drawing.Color.FromArgb(234, 234, 239);
            _btnExport.Dock = System.Windows.Forms.DockStyle.Right;
            _btnExport.FlatStyle = System.Windows.Forms.FlatStyle.System;
            _btnExport.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            _btnExport.ForeColor = System.Drawing.SystemColors.WindowText;
            _btnExport.Location = new System.Drawing.Point(319, 6);
            _btnExport.Name = "_btnExport";
            _btnExport.Size = new System.Drawing.Size(75, 24);
            _btnExport.TabIndex = 0;
            _btnExport.Text = "Save";
            _btnExport.UseVisualStyleBackColor = false;
            // 
            // panel1
            // 
            panel1.Dock = System.Windows.Forms.DockStyle.Right;
            panel1.Location = new System.Drawing.Point(394, 6);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(8, 24);
            panel1.TabIndex = 2;
            // 
            // _btnCancel
            // 
            _btnCancel.BackColor = System.Drawing.Color.FromArgb(234, 234, 239);
            _btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
            _btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            _btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            _btnCancel.ForeColor = System.Drawing.SystemColors.WindowText;
            _btnCancel.Location = new System.Drawing.Point(402, 6);
            _btnCancel.Name = "_btnCancel";
            _btnCancel.Size = new System.Drawing.Size(75, 24);
            _btnCancel.TabIndex = 1;
            _btnCancel.Text = "Cancel";
            _btnCancel.UseVisualStyleBackColor = false;
            // 
            // _mainPanel
            // 
            _mainPanel.Controls.Add(_splitContainer);
            _mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _mainPanel.Location = new System.Drawing.Point(0, 83);
            _mainPanel.Name = "_mainPanel";
            _mainPanel.Size = new System.Drawing.Size(483, 275);
            _mainPanel.TabIndex = 2;
            // 
            // _splitContainer
            // 
            _splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            _splitContainer.Location = new System.Drawing.Point(0, 0);
            _splitContainer.Name = "_splitContainer";
            // 
            // _splitContainer.Panel1
            // 
            _splitContainer.Panel1.Controls.Add(_clbRoutes);
            _splitContainer.Panel1.Controls.Add(_lblRoutes);
            // 
            // _splitContainer.Panel2
            // 
            _splitContainer.Panel2.Controls.Add(_clbFlightLogs);
            _splitContainer.Panel2.Controls.Add(_lblFlightLogs);
            _splitContainer.Size = new System.Drawing.Size(483, 275);
            _splitContainer.SplitterDistance = 228;
            _splitContainer.TabIndex = 2;
            // 
            // _clbRoutes
            // 
            _clbRoutes.Dock = System.Windows.Forms.DockStyle.Fill;
            _clbRoutes.FormattingEnabled = true;
            _clbRoutes.Location = new System.Drawing.Point(0, 16);
            _clbRoutes.Name = "_clbRoutes";
            _clbRoutes.Size = new System.Drawing.Size(228, 259);
            _clbRoutes.TabIndex = 0;
            // 
            // _lblRoutes
            // 
            _lblRoutes.BackColor = System.Drawing.Color.FromArgb(234, 234, 239);
            _lblRoutes.Dock = System.Windows.Forms.DockStyle.Top;
            _lblRoutes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            _lblRoutes.ForeColor = System.Drawing.SystemColors.WindowText;
            _lblRoutes.Location = new System.Drawing.Point(0, 0);
            _lblRoutes.Name = "_lblRoutes";
            _lblRoutes.Size = new System.Drawing.Size(228, 16);
            _lblRoutes.TabIndex = 1;
            _lblRoutes.Text = "Routes:";
            // 
            // _clbFlightLogs
            // 
            _clbFlightLogs.Dock = System.Windows.Forms.DockStyle.Fill;
            _clbFlightLogs.FormattingEnabled = true;
            _clbFlightLogs.Location = new System.Drawing.Point(0, 16);
            _clbFlightLogs.Name = "_clbFlightLogs";
            _clbFlightLogs.Size = new System.Drawing.Size(251, 259);
            _clbFlightLogs.TabIndex = 1;
            // 
            // _lblFlightLogs
            // 
            _lblFlightLogs.BackColor = System.Drawing.Color.FromArgb(234, 234, 239);
            _lblFlightLogs.Dock = System.Windows.Forms.DockStyle.Top;
            _lblFlightLogs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            _lblFlightLogs.ForeColor = System.Drawing.SystemColors.WindowText;
            _lblFlightLogs.Location = new System.Drawing.Point(0, 0);
            _lblFlightLogs.Name = "_lblFlightLogs";
            _lblFlightLogs.Size = new System.Drawing.Size(251, 16);
            _lblFlightLogs.TabIndex = 2;
            _lblFlightLogs.Text = "Flight Logs:";
            // 
            // _descriptionPanel
            // 
            _descriptionPanel.Controls.Add(_lblDescription);
            _descriptionPanel.Dock = System.Windows.Forms.DockStyle.Top;
            _descriptionPanel.Location = new System.Drawing.Point(0, 52);
            _descriptionPanel.Name = "_descriptionPanel";
            _descriptionPanel.Size = new System.Drawing.Size(483, 31);
            _descriptionPanel.TabIndex = 2;
            // 
            // _lblDescription
            // 
            _lblDescription.AutoSize = true;
            _lblDescription.BackColor = System.Drawing.Color.FromArgb(234, 234, 239);
            _lblDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            _lblDescription.ForeColor = System.Drawing.SystemColors.WindowText;
            _lblDescription.Location = new System.Drawing.Point(3, 3);
            _lblDescription.Name = "_lblDescription";
            _lblDescription.Size = new System.Drawing.Size(325, 13);
            _lblDescription.TabIndex = 0;
            _lblDescription.Text = "Select the route and recorded flights to include in the exported GPX";
            // 
            // GpxOptionsForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(483, 394);
            Controls.Add(_mainPanel);
            Controls.Add(_descriptionPanel);
            Controls.Add(_buttonPanel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            Name = "GpxOptionsForm";
            Text = "GpxOptionsForm";
            Controls.SetChildIndex(_buttonPanel, 0);
            Controls.SetChildIndex(_descriptionPanel, 0);
            Controls.SetChildIndex(_mainPanel, 0);
            _buttonPanel.ResumeLayout(false);
            _mainPanel.ResumeLayout(false);
            _splitContainer.Panel1.ResumeLayout(false);
            _splitContainer.Panel2.ResumeLayout(false);
            _splitContainer.ResumeLayout(false);
            _descriptionPanel.ResumeLayout(false);
            _descriptionPanel.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel _buttonPanel;
        private System.Windows.Forms.Panel _mainPanel;
        private System.Windows.Forms.SplitContainer _splitContainer;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblDescription;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblRoutes;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblFlightLogs;
        protected System.Windows.Forms.CheckedListBox _clbFlightLogs;
        protected System.Windows.Forms.CheckedListBox _clbRoutes;
        protected System.Windows.Forms.Panel _descriptionPanel;
        protected Garvelin.Desktop.Controls.GarvelinButton _btnCancel;
        protected Garvelin.Desktop.Controls.GarvelinButton _btnExport;
        private System.Windows.Forms.Panel panel1;
    }
}

#pragma warning restore CS1591, SA1600
