namespace UIKit
{
    partial class SectionControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private UIView _headerView;
        private UIView _footerView;
        private System.Windows.Forms.Panel _contentPanel;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SectionControl));
            _headerView = new UIView();
            _footerView = new UIView();
            _contentPanel = new System.Windows.Forms.Panel();
            SuspendLayout();
            // 
            // _headerView
            // 
            _headerView.Dock = System.Windows.Forms.DockStyle.Top;
            _headerView.Frame = (CoreGraphics.CGRect)((System.Drawing.RectangleF)(resources.GetObject("_headerView.Frame")));
            _headerView.Location = new System.Drawing.Point(0, 0);
            _headerView.Name = "_headerView";
            _headerView.Size = new System.Drawing.Size(320, 18);
            _headerView.TabIndex = 0;
            // 
            // _footerView
            // 
            _footerView.Dock = System.Windows.Forms.DockStyle.Bottom;
            _footerView.Frame = (CoreGraphics.CGRect)((System.Drawing.RectangleF)(resources.GetObject("_footerView.Frame")));
            _footerView.Location = new System.Drawing.Point(0, 430);
            _footerView.Name = "_footerView";
            _footerView.Size = new System.Drawing.Size(320, 18);
            _footerView.TabIndex = 1;
            // 
            // _contentPanel
            // 
            _contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _contentPanel.Location = new System.Drawing.Point(0, 50);
            _contentPanel.Name = "_contentPanel";
            _contentPanel.Size = new System.Drawing.Size(320, 444);
            _contentPanel.TabIndex = 2;
            // 
            // SectionControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(_contentPanel);
            Controls.Add(_footerView);
            Controls.Add(_headerView);
            Name = "SectionControl";
            Size = new System.Drawing.Size(320, 480);
            ResumeLayout(false);

        }

        #endregion
    }
}
