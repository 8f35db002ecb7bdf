using Garvelin.Common;

namespace PRITEDEX.Freedom.Desktop.UI
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// required designer class
    /// </summary>
    public partial class FiltersSidebarPanel : UserControl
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
            this._groundModeFilters = new global::Garvelin.Windows.UI.Sidebar.GroundModeFiltersControl();
            this._sideBarFilters = new global::PRITEDEX.Freedom.Desktop.UI.SideBarFiltersControl();
            this.SuspendLayout();
// 
            // _groundModeFilters
// 
            this._groundModeFilters.Location = new global::System.Drawing.Point(135, 134);
            this._groundModeFilters.Name = "_groundModeFilters";
            this._groundModeFilters.Size = new global::System.Drawing.Size(146, 90);
            this._groundModeFilters.TabIndex = 2;
// 
            // _sideBarFilters
// 
            this._sideBarFilters.Anchor = ((global::System.Windows.Forms.AnchorStyles)(((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right)));
            this._sideBarFilters.Location = new global::System.Drawing.Point(3, 3);
            this._sideBarFilters.Name = "_sideBarFilters";
            this._sideBarFilters.Size = new global::System.Drawing.Size(254, 289);
            this._sideBarFilters.TabIndex = 1;
// 
            // FiltersSidebarPanel
// 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._groundModeFilters);
            this.Controls.Add(this._sideBarFilters);
            this.MinimumSize = new global::System.Drawing.Size(284, 258);
            this.Name = "FiltersSidebarPanel";
            this.Size = new global::System.Drawing.Size(284, 292);
            this.Load += new global::System.EventHandler(this.FiltersSidebarPanel_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
