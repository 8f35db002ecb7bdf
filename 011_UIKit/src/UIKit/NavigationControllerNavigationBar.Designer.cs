using System.Drawing;

namespace UIKit
{
    public partial class NavigationControllerNavigationBar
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            _leftPanel = new System.Windows.Forms.Panel();
            _centrePanel = new System.Windows.Forms.Panel();
            _titleLabel = new System.Windows.Forms.Label();
            _rightPanel = new System.Windows.Forms.Panel();
            _centrePanel.SuspendLayout();
            SuspendLayout();
            // 
            // _leftPanel
            // 
            _leftPanel.Dock = System.Windows.Forms.DockStyle.Left;
            _leftPanel.Location = new System.Drawing.Point(0, 0);
            _leftPanel.Name = "_leftPanel";
            _leftPanel.Size = new System.Drawing.Size(85, 36);
            _leftPanel.TabIndex = 0;
            // 
            // _centrePanel
            // 
            _centrePanel.Controls.Add(_titleLabel);
            _centrePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _centrePanel.Location = new System.Drawing.Point(85, 0);
            _centrePanel.Name = "_centrePanel";
            _centrePanel.Size = new System.Drawing.Size(140, 36);
            _centrePanel.TabIndex = 1;
            // 
            // _titleLabel
            // 
            _titleLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            _titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _titleLabel.Location = new System.Drawing.Point(0, 0);
            _titleLabel.Name = "_titleLabel";
            _titleLabel.Size = new System.Drawing.Size(140, 36);
            _titleLabel.TabIndex = 0;
            _titleLabel.Text = "TITLE";
            _titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _rightPanel
            // 
            _rightPanel.Dock = System.Windows.Forms.DockStyle.Right;
            _rightPanel.Location = new System.Drawing.Point(225, 0);
            _rightPanel.Name = "_rightPanel";
            _rightPanel.Size = new System.Drawing.Size(85, 36);
            _rightPanel.TabIndex = 2;
            // 
            // NavigationControllerNavigationBar
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(_centrePanel);
            Controls.Add(_leftPanel);
            Controls.Add(_rightPanel);
            Name = "NavigationControllerNavigationBar";
            Size = new System.Drawing.Size(310, 36);
            _centrePanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel _leftPanel;
        private System.Windows.Forms.Panel _centrePanel;
        private System.Windows.Forms.Panel _rightPanel;
        private System.Windows.Forms.Label _titleLabel;
    }
}
