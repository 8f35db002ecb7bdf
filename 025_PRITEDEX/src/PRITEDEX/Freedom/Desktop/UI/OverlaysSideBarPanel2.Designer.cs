using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Desktop.UI.Overlays;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
using Garvelin.Common;
using Garvelin.Desktop.MapEngine;
using Garvelin.Desktop.MapEngine.NewEngine;
using Garvelin.Windows.UI;
using EventArgs = System.EventArgs;

// ReSharper disable once CheckNamespace
namespace PRITEDEX.Freedom.Desktop.UI
{
    partial class OverlaysSidebarPanel2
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
            this.SuspendLayout();
            // 
            // OverlaysSidebarPanel2
            //             
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "OverlaysSidebarPanel2";
            this.Load += new System.EventHandler(this.OverlaysSidebarPanel2_Load);
            this.ResumeLayout(false);
        }

        #endregion

    }
}        
