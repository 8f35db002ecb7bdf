#pragma warning disable CS1591, SA1600

namespace PRITEDEX.Freedom.Desktop.UI
{
    partial class LanguageSelectionForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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
            _okCancelPanel = new System.Windows.Forms.Panel();
            _btnSave = new Garvelin.Desktop.Controls.GarvelinButton();
            _mainPanel = new System.Windows.Forms.Panel();
            _cmbLanguages = new System.Windows.Forms.ComboBox();
            _lblDescription = new Garvelin.Desktop.Controls.GarvelinLabel();
            _okCancelPanel.SuspendLayout();
            _mainPanel.SuspendLayout();
            SuspendLayout();
            // 
            // _okCancelPanel
            // 
            _okCancelPanel.Controls.Add(_btnSave);
            _okCancelPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            _okCancelPanel.Location = new System.Drawing.Point(0, 94);
            _okCancelPanel.Name = "_okCancelPanel";
            _okCancelPanel.Size = new System.Drawing.Size(317, 42);
            _okCancelPanel.TabIndex = 0;
            // 
            // _btnSave
            // 
            _btnSave.BackColor = System.Drawing.Color.FromArgb(234, 234, 239);
            _btnSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
            _btnSave.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            _btnSave.ForeColor = System.Drawing.SystemColors.WindowText;
            _btnSave.Location = new System.Drawing.Point(230, 7);
            _btnSave.Name = "_btnSave";
            _btnSave.Size = new System.Drawing.Size(75, 23);
            _btnSave.SuppressAutomaticVocab = true;
            _btnSave.TabIndex = 0;
            _btnSave.Text = "Save";
            _btnSave.UseVisualStyleBackColor = false;
            _btnSave.Click += _btnSave_Click;
            // 
            // _mainPanel
            // 
            _mainPanel.Controls.Add(_cmbLanguages);
            _mainPanel.Controls.Add(_lblDescription);
            _mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _mainPanel.Location = new System.Drawing.Point(0, 0);
            _mainPanel.Name = "_mainPanel";
            _mainPanel.Size = new System.Drawing.Size(317, 94);
            _mainPanel.TabIndex = 1;
            // 
            // _cmbLanguages
            // 
            _cmbLanguages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            _cmbLanguages.FormattingEnabled = true;
            _cmbLanguages.Location = new System.Drawing.Point(66, 49);
            _cmbLanguages.Name = "_cmbLanguages";
            _cmbLanguages.Size = new System.Drawing.Size(187, 21);
            _cmbLanguages.TabIndex = 1;
            // 
            // _lblDescription
            // 
            _lblDescription.AutoSize = true;
            _lblDescription.BackColor = System.Drawing.Color.Transparent;
            _lblDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            _lblDescription.ForeColor = System.Drawing.SystemColors.WindowText;
            _lblDescription.Location = new System.Drawing.Point(12, 9);
            _lblDescription.Name = "_lblDescription";
            _lblDescription.Size = new System.Drawing.Size(116, 13);
            _lblDescription.SuppressAutomaticVocab = true;
            _lblDescription.TabIndex = 0;
            _lblDescription.Text = "Choose your language:";
            // 
            // LanguageSelectionForm
            // 
            AcceptButton = _btnSave;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(317, 136);
            ControlBox = false;
            Controls.Add(_mainPanel);
            Controls.Add(_okCancelPanel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Name = "LanguageSelectionForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Language Selection";
            _okCancelPanel.ResumeLayout(false);
            _mainPanel.ResumeLayout(false);
            _mainPanel.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel _okCancelPanel;
        private System.Windows.Forms.Panel _mainPanel;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblDescription;
        private Garvelin.Desktop.Controls.GarvelinButton _btnSave;
        private System.Windows.Forms.ComboBox _cmbLanguages;
    }
}

#pragma warning restore CS1591, SA1600
