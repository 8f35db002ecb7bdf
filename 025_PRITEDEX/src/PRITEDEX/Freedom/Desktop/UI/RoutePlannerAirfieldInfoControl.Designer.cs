using System.Drawing;
using System.Windows.Forms;
using Garvelin.Desktop.Controls;
using Garvelin.Desktop.Controls.Html;

namespace PRITEDEX.Freedom.Desktop.UI
{
    partial class RoutePlannerAirfieldInfoControl 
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
            this._gradientPanel = new PRITEDEX.Freedom.Desktop.UI.GarvelinPanel();
            this._txtAirfieldIcaoCode = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._txtGroundFrequency = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._btnDelete = new Garvelin.Desktop.Controls.GarvelinButton();
            this._txtApproachFrequency = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._btnAddBelow = new Garvelin.Desktop.Controls.GarvelinButton();
            this._txtTowerFrequency = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._txtAtisInfoLetter = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._txtAtisFrequency = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._txtActiveRunway = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._txtQfe = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._txtWindVelocity = new PRITEDEX.Freedom.Desktop.UI.WindVelocityTextBox();
            this._txtQnh = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._txtVisibility = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._txtDewPoint = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._txtCloudBase = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._txtTemperature = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._gradientPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _gradientPanel
            // 
            this._gradientPanel.Controls.Add(this._txtAirfieldIcaoCode);
            this._gradientPanel.Controls.Add(this._txtGroundFrequency);
            this._gradientPanel.Controls.Add(this._btnDelete);
            this._gradientPanel.Controls.Add(this._txtApproachFrequency);
            this._gradientPanel.Controls.Add(this._btnAddBelow);
            this._gradientPanel.Controls.Add(this._txtTowerFrequency);
            this._gradientPanel.Controls.Add(this._txtAtisInfoLetter);
            this._gradientPanel.Controls.Add(this._txtAtisFrequency);
            this._gradientPanel.Controls.Add(this._txtActiveRunway);
            this._gradientPanel.Controls.Add(this._txtQfe);
            this._gradientPanel.Controls.Add(this._txtWindVelocity);
            this._gradientPanel.Controls.Add(this._txtQnh);
            this._gradientPanel.Controls.Add(this._txtVisibility);
            this._gradientPanel.Controls.Add(this._txtDewPoint);
            this._gradientPanel.Controls.Add(this._txtCloudBase);
            this._gradientPanel.Controls.Add(this._txtTemperature);
            this._gradientPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._gradientPanel.Location = new System.Drawing.Point(0, 0);
            this._gradientPanel.Name = "_gradientPanel";
            this._gradientPanel.Size = new System.Drawing.Size(831, 30);
            this._gradientPanel.TabIndex = 48;
            // 
            // _txtAirfieldIcaoCode
            // 
            this._txtAirfieldIcaoCode.FontOverride = false;
            this._txtAirfieldIcaoCode.Location = new System.Drawing.Point(6, 4);
            this._txtAirfieldIcaoCode.Name = "_txtAirfieldIcaoCode";
            this._txtAirfieldIcaoCode.Size = new System.Drawing.Size(64, 20);
            this._txtAirfieldIcaoCode.TabIndex = 34;
            this._txtAirfieldIcaoCode.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _txtGroundFrequency
            // 
            this._txtGroundFrequency.FontOverride = false;
            this._txtGroundFrequency.Location = new System.Drawing.Point(699, 4);
            this._txtGroundFrequency.Name = "_txtGroundFrequency";
            this._txtGroundFrequency.Size = new System.Drawing.Size(64, 20);
            this._txtGroundFrequency.TabIndex = 47;
            this._txtGroundFrequency.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _btnDelete
            // 
            this._btnDelete.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._btnDelete.Enabled = false;
            this._btnDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._btnDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnDelete.ForeColor = System.Drawing.SystemColors.WindowText;
            this._btnDelete.Location = new System.Drawing.Point(770, 1);
            this._btnDelete.Name = "_btnDelete";
            this._btnDelete.Size = new System.Drawing.Size(24, 25);
            this._btnDelete.TabIndex = 100;
            this._btnDelete.Text = "-";
            this._btnDelete.UseVisualStyleBackColor = false;
            this._btnDelete.Click += new System.EventHandler(this._btnDelete_Click);
            // 
            // _txtApproachFrequency
            // 
            this._txtApproachFrequency.FontOverride = false;
            this._txtApproachFrequency.Location = new System.Drawing.Point(632, 4);
            this._txtApproachFrequency.Name = "_txtApproachFrequency";
            this._txtApproachFrequency.Size = new System.Drawing.Size(64, 20);
            this._txtApproachFrequency.TabIndex = 46;
            this._txtApproachFrequency.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _btnAddBelow
            // 
            this._btnAddBelow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._btnAddBelow.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._btnAddBelow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnAddBelow.ForeColor = System.Drawing.SystemColors.WindowText;
            this._btnAddBelow.Location = new System.Drawing.Point(800, 1);
            this._btnAddBelow.Name = "_btnAddBelow";
            this._btnAddBelow.Size = new System.Drawing.Size(24, 25);
            this._btnAddBelow.TabIndex = 101;
            this._btnAddBelow.Text = "+";
            this._btnAddBelow.UseVisualStyleBackColor = false;
            this._btnAddBelow.Click += new System.EventHandler(this._btnAddBelow_Click);
            // 
            // _txtTowerFrequency
            // 
            this._txtTowerFrequency.FontOverride = false;
            this._txtTowerFrequency.Location = new System.Drawing.Point(565, 4);
            this._txtTowerFrequency.Name = "_txtTowerFrequency";
            this._txtTowerFrequency.Size = new System.Drawing.Size(64, 20);
            this._txtTowerFrequency.TabIndex = 45;
            this._txtTowerFrequency.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _txtAtisInfoLetter
            // 
            this._txtAtisInfoLetter.FontOverride = false;
            this._txtAtisInfoLetter.Location = new System.Drawing.Point(73, 4);
            this._txtAtisInfoLetter.Name = "_txtAtisInfoLetter";
            this._txtAtisInfoLetter.Size = new System.Drawing.Size(38, 20);
            this._txtAtisInfoLetter.TabIndex = 35;
            this._txtAtisInfoLetter.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _txtAtisFrequency
            // 
            this._txtAtisFrequency.FontOverride = false;
            this._txtAtisFrequency.Location = new System.Drawing.Point(498, 4);
            this._txtAtisFrequency.Name = "_txtAtisFrequency";
            this._txtAtisFrequency.Size = new System.Drawing.Size(64, 20);
            this._txtAtisFrequency.TabIndex = 44;
            this._txtAtisFrequency.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _txtActiveRunway
            // 
            this._txtActiveRunway.FontOverride = false;
            this._txtActiveRunway.Location = new System.Drawing.Point(114, 4);
            this._txtActiveRunway.Name = "_txtActiveRunway";
            this._txtActiveRunway.Size = new System.Drawing.Size(34, 20);
            this._txtActiveRunway.TabIndex = 36;
            this._txtActiveRunway.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _txtQfe
            // 
            this._txtQfe.FontOverride = false;
            this._txtQfe.Location = new System.Drawing.Point(445, 4);
            this._txtQfe.Name = "_txtQfe";
            this._txtQfe.Size = new System.Drawing.Size(50, 20);
            this._txtQfe.TabIndex = 43;
            this._txtQfe.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _txtWindVelocity
            // 
            this._txtWindVelocity.FontOverride = false;
            this._txtWindVelocity.Location = new System.Drawing.Point(151, 4);
            this._txtWindVelocity.Name = "_txtWindVelocity";
            this._txtWindVelocity.Size = new System.Drawing.Size(60, 20);
            this._txtWindVelocity.TabIndex = 37;
            this._txtWindVelocity.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _txtQnh
            // 
            this._txtQnh.FontOverride = false;
            this._txtQnh.Location = new System.Drawing.Point(392, 4);
            this._txtQnh.Name = "_txtQnh";
            this._txtQnh.Size = new System.Drawing.Size(50, 20);
            this._txtQnh.TabIndex = 42;
            this._txtQnh.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _txtVisibility
            // 
            this._txtVisibility.FontOverride = false;
            this._txtVisibility.Location = new System.Drawing.Point(214, 4);
            this._txtVisibility.Name = "_txtVisibility";
            this._txtVisibility.Size = new System.Drawing.Size(52, 20);
            this._txtVisibility.TabIndex = 38;
            this._txtVisibility.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _txtDewPoint
            // 
            this._txtDewPoint.FontOverride = false;
            this._txtDewPoint.Location = new System.Drawing.Point(358, 4);
            this._txtDewPoint.Name = "_txtDewPoint";
            this._txtDewPoint.Size = new System.Drawing.Size(31, 20);
            this._txtDewPoint.TabIndex = 41;
            this._txtDewPoint.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _txtCloudBase
            // 
            this._txtCloudBase.FontOverride = false;
            this._txtCloudBase.Location = new System.Drawing.Point(269, 4);
            this._txtCloudBase.Name = "_txtCloudBase";
            this._txtCloudBase.Size = new System.Drawing.Size(52, 20);
            this._txtCloudBase.TabIndex = 39;
            this._txtCloudBase.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _txtTemperature
            // 
            this._txtTemperature.FontOverride = false;
            this._txtTemperature.Location = new System.Drawing.Point(324, 4);
            this._txtTemperature.Name = "_txtTemperature";
            this._txtTemperature.Size = new System.Drawing.Size(31, 20);
            this._txtTemperature.TabIndex = 40;
            this._txtTemperature.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // RoutePlannerAirfieldInfoControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this._gradientPanel);
            this.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.Name = "RoutePlannerAirfieldInfoControl";
            this.Size = new System.Drawing.Size(831, 30);
            this._gradientPanel.ResumeLayout(false);
            this._gradientPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private GarvelinPanel _gradientPanel;
        private GarvelinTextBox _txtAirfieldIcaoCode;
        private GarvelinTextBox _txtGroundFrequency;
        private GarvelinButton _btnDelete;
        private GarvelinTextBox _txtApproachFrequency;
        private GarvelinButton _btnAddBelow;
        private GarvelinTextBox _txtTowerFrequency;
        private GarvelinTextBox _txtAtisInfoLetter;
        private GarvelinTextBox _txtAtisFrequency;
        private GarvelinTextBox _txtActiveRunway;
        private GarvelinTextBox _txtQfe;
        private WindVelocityTextBox _txtWindVelocity;
        private GarvelinTextBox _txtQnh;
        private GarvelinTextBox _txtVisibility;
        private GarvelinTextBox _txtDewPoint;
        private GarvelinTextBox _txtCloudBase;
        private GarvelinTextBox _txtTemperature;
    }
}
