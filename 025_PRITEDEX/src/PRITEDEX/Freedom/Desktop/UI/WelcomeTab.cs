/*
 * Tab page filled with an embedded web browser that opens a fixed portal page, with further
 * navigation and the browser's context menu turned off. Dispose also releases the designer
 * component container.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class WelcomeTab : GarvelinTabPage
    {
        private System.Windows.Forms.WebBrowser _webPortal;
        private System.ComponentModel.IContainer components;

        public WelcomeTab() : base()
        {
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._webPortal = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // _webPortal 
            // 
            this._webPortal.AllowNavigation = false;
            this._webPortal.Dock = System.Windows.Forms.DockStyle.Fill;
            this._webPortal.IsWebBrowserContextMenuEnabled = false;
            this._webPortal.Location = new System.Drawing.Point(0, 0);
            this._webPortal.MinimumSize = new System.Drawing.Size(20, 20);
            this._webPortal.Name = "_webPortal";
            this._webPortal.Size = new System.Drawing.Size(526, 413);
            this._webPortal.TabIndex = 0;
            this._webPortal.Url = new System.Uri("http://www.portal.example", System.UriKind.Absolute);
            this._webPortal.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            // 
            // WelcomeTab 
            // 
            this.Controls.Add(this._webPortal);
            this.Name = "WelcomeTab";
            this.Size = new System.Drawing.Size(526, 413);
            this.ResumeLayout(false);
        }
    }
}
