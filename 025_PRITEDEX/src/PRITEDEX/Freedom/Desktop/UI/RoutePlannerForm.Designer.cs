using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
    partial class RoutePlannerForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoutePlannerForm));
            this.routePlannerControl1 = new PRITEDEX.Freedom.Desktop.UI.RoutePlannerControl();
            this.SuspendLayout();
            // 
            // routePlannerControl1
            // 
            this.routePlannerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.routePlannerControl1.Location = new System.Drawing.Point(10, 10);
            this.routePlannerControl1.Name = "routePlannerControl1";
            this.routePlannerControl1.Size = new System.Drawing.Size(844, 639);
            this.routePlannerControl1.TabIndex = 0;
            // 
            // RoutePlannerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(864, 659);
            this.Controls.Add(this.routePlannerControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RoutePlannerForm";
            this.Text = "Garvelin Fast Plan - Route Planner";
            this.ResumeLayout(false);

        }

        #endregion

        private RoutePlannerControl routePlannerControl1;
    }
}
