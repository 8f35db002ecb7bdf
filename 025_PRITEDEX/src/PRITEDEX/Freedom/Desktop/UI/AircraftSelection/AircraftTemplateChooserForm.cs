/*
 * Shows a resizable dialog with a title banner docked at the top and a strip docked at the bottom
 * holding a Close button, whose click closes the form.
 */
using System.Windows.Forms;
using Garvelin.Desktop.Controls;

namespace PRITEDEX.Freedom.Desktop.UI.AircraftSelection
{
    public class AircraftTemplateChooserForm : GarvelinTitledForm
    {
        private System.ComponentModel.IContainer components = null;
        private TitleBanner _titleBanner;
        private Panel panel1;
        private GarvelinButton _btnClose;
        
        public AircraftTemplateChooserForm()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // Only an explicit dispose releases the components container, and only when one
            // exists; the base form is always disposed afterwards.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            this._titleBanner = new Garvelin.Desktop.Controls.TitleBanner();
            this.panel1 = new System.Windows.Forms.Panel();
            this._btnClose = new Garvelin.Desktop.Controls.GarvelinButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _titleBanner
            // 
            this._titleBanner.Dock = System.Windows.Forms.DockStyle.Top;
            this._titleBanner.Location = new System.Drawing.Point(0, 0);
            this._titleBanner.Name = "_titleBanner";
            this._titleBanner.Size = new System.Drawing.Size(534, 52);
            this._titleBanner.TabIndex = 2;
            this._titleBanner.TitleText = "Title";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._btnClose);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 386);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(534, 39);
            this.panel1.TabIndex = 3;
            // 
            // _btnClose
            // 
            this._btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btnClose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnClose.ForeColor = System.Drawing.SystemColors.WindowText;
            this._btnClose.Location = new System.Drawing.Point(447, 6);
            this._btnClose.Name = "_btnClose";
            this._btnClose.Size = new System.Drawing.Size(75, 23);
            this._btnClose.TabIndex = 0;
            this._btnClose.Text = "Close";
            this._btnClose.UseVisualStyleBackColor = false;
            this._btnClose.Click += new System.EventHandler(this._btnClose_Click);
            // 
            // AircraftTemplateChooserForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(534, 425);
            this.Controls.Add(this._titleBanner);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AircraftTemplateChooserForm";
            this.Text = "AircraftTemplateChooserTitledForm";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void _btnClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}
