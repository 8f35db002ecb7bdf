using Garvelin.Desktop.Controls;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
namespace PRITEDEX.Freedom.Desktop.UI
{
    partial class WindVelocityEditorControl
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
            this._compass = new Compass();
            this._txtWindDirectionDegrees = new BearingEntryControl();
            this._lblWindSpeed = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtWindSpeedKnots = new SpeedEntryControl();
            this._lblWindDirection = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._btnExit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _compass
            // 
            this._compass.Editable = true;
            this._compass.Location = new System.Drawing.Point(14, 65);
            this._compass.Name = "_compass";
            this._compass.Size = new System.Drawing.Size(128, 128);
            this._compass.TabIndex = 4;
            this._compass.WindDirectionWasChanged += new System.EventHandler(this._compass_WindDirectionWasChanged);
            // 
            // _txtWindDirectionDegrees
            // 
            this._txtWindDirectionDegrees.AllowedContent = GarvelinTextBox.GarvelinTextBoxAllowedContent.Numeric;
            this._txtWindDirectionDegrees.FormatString = "000";
            this._txtWindDirectionDegrees.HasError = false;
            this._txtWindDirectionDegrees.IsHtmlVisible = true;
            this._txtWindDirectionDegrees.Location = new System.Drawing.Point(86, 7);
            this._txtWindDirectionDegrees.Margin = new System.Windows.Forms.Padding(0);
            this._txtWindDirectionDegrees.MaximumSize = new System.Drawing.Size(1024, 20);
            this._txtWindDirectionDegrees.MinimumSize = new System.Drawing.Size(34, 20);
            this._txtWindDirectionDegrees.Name = "_txtWindDirectionDegrees";
            this._txtWindDirectionDegrees.ReadOnly = false;
            this._txtWindDirectionDegrees.ShowUnits = true;
            this._txtWindDirectionDegrees.Size = new System.Drawing.Size(69, 20);
            this._txtWindDirectionDegrees.TabIndex = 0;
            this._txtWindDirectionDegrees.Units = Garvelin.Components.Common.BearingUnit.Degrees;
            this._txtWindDirectionDegrees.ValueChanged += new System.EventHandler(this._txtWindDirectionDegrees_TextChanged);
            // 
            // _lblWindSpeed
            // 
            this._lblWindSpeed.AutoSize = true;
            this._lblWindSpeed.BackColor = System.Drawing.Color.Transparent;
            this._lblWindSpeed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblWindSpeed.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblWindSpeed.Location = new System.Drawing.Point(14, 36);
            this._lblWindSpeed.Name = "_lblWindSpeed";
            this._lblWindSpeed.Size = new System.Drawing.Size(69, 13);
            this._lblWindSpeed.TabIndex = 3;
            this._lblWindSpeed.Text = "Wind Speed:";
            // 
            // _txtWindSpeedKnots
            // 
            this._txtWindSpeedKnots.AllowedContent = GarvelinTextBox.GarvelinTextBoxAllowedContent.Numeric;
            this._txtWindSpeedKnots.FormatString = "00";
            this._txtWindSpeedKnots.HasError = false;
            this._txtWindSpeedKnots.IsHtmlVisible = true;
            this._txtWindSpeedKnots.Location = new System.Drawing.Point(86, 33);
            this._txtWindSpeedKnots.Margin = new System.Windows.Forms.Padding(0);
            this._txtWindSpeedKnots.MaximumSize = new System.Drawing.Size(1024, 20);
            this._txtWindSpeedKnots.MinimumSize = new System.Drawing.Size(34, 20);
            this._txtWindSpeedKnots.Name = "_txtWindSpeedKnots";
            this._txtWindSpeedKnots.ReadOnly = false;
            this._txtWindSpeedKnots.ShowUnits = true;
            this._txtWindSpeedKnots.Size = new System.Drawing.Size(69, 20);
            this._txtWindSpeedKnots.TabIndex = 1;
            this._txtWindSpeedKnots.Units = Garvelin.Components.Common.SpeedUnit.Knots;
            this._txtWindSpeedKnots.ValueChanged += new System.EventHandler(this._txtWindSpeedKnots_TextChanged);
            // 
            // _lblWindDirection
            // 
            this._lblWindDirection.AutoSize = true;
            this._lblWindDirection.BackColor = System.Drawing.Color.Transparent;
            this._lblWindDirection.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblWindDirection.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblWindDirection.Location = new System.Drawing.Point(3, 10);
            this._lblWindDirection.Name = "_lblWindDirection";
            this._lblWindDirection.Size = new System.Drawing.Size(80, 13);
            this._lblWindDirection.TabIndex = 2;
            this._lblWindDirection.Text = "Wind Direction:";
            // 
            // _btnExit
            // 
            this._btnExit.Location = new System.Drawing.Point(146, 36);
            this._btnExit.Name = "_btnExit";
            this._btnExit.Size = new System.Drawing.Size(0, 0);
            this._btnExit.TabIndex = 2;
            this._btnExit.UseVisualStyleBackColor = true;
            this._btnExit.Enter += new System.EventHandler(this._btnExit_Enter);
            // 
            // WindVelocityEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._btnExit);
            this.Controls.Add(this._compass);
            this.Controls.Add(this._txtWindDirectionDegrees);
            this.Controls.Add(this._lblWindSpeed);
            this.Controls.Add(this._txtWindSpeedKnots);
            this.Controls.Add(this._lblWindDirection);
            this.Name = "WindVelocityEditorControl";
            this.Size = new System.Drawing.Size(155, 196);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private BearingEntryControl _txtWindDirectionDegrees;
        private SpeedEntryControl _txtWindSpeedKnots;
        private GarvelinLabel _lblWindDirection;
        private GarvelinLabel _lblWindSpeed;
        private Compass _compass;
        private System.Windows.Forms.Button _btnExit;
    }
}
