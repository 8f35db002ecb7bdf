namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
    partial class TrackBarMaxMinTextbox
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private TrackBarMaxMin trackBarMaxMin1;
        private Garvelin.Desktop.Controls.GarvelinTextBox _txtMax;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblMax;
        private Garvelin.Desktop.Controls.GarvelinTextBox _txtMin;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblMin;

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
            this._txtMin = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this._txtMax = new Garvelin.Desktop.Controls.GarvelinTextBox();
            this.trackBarMaxMin1 = new TrackBarMaxMin();
            this._lblMax = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblMin = new Garvelin.Desktop.Controls.GarvelinLabel();
            this.SuspendLayout();
            // 
            // _txtMin
            // 
            this._txtMin.AllowedCharactersRegex = null;
            this._txtMin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._txtMin.Font = new System.Drawing.Font("Verdana", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._txtMin.FontOverride = false;
            this._txtMin.IsHtmlVisible = true;
            this._txtMin.Location = new System.Drawing.Point(26, 326);
            this._txtMin.Name = "_txtMin";
            this._txtMin.Size = new System.Drawing.Size(68, 19);
            this._txtMin.TabIndex = 1;
            this._txtMin.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this._txtMin.TextChanged += new System.EventHandler(this._txtMin_TextChanged);
            // 
            // _txtMax
            // 
            this._txtMax.AllowedCharactersRegex = null;
            this._txtMax.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._txtMax.Font = new System.Drawing.Font("Verdana", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._txtMax.FontOverride = false;
            this._txtMax.IsHtmlVisible = true;
            this._txtMax.Location = new System.Drawing.Point(26, 4);
            this._txtMax.Name = "_txtMax";
            this._txtMax.Size = new System.Drawing.Size(68, 19);
            this._txtMax.TabIndex = 1;
            this._txtMax.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this._txtMax.TextChanged += new System.EventHandler(this._txtMax_TextChanged);
            // 
            // trackBarMaxMin1
            // 
            this.trackBarMaxMin1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trackBarMaxMin1.Cursor = System.Windows.Forms.Cursors.SizeNS;
            this.trackBarMaxMin1.LowerRange = 0;
            this.trackBarMaxMin1.Location = new System.Drawing.Point(6, 29);
            this.trackBarMaxMin1.MaxValue = 10000;
            this.trackBarMaxMin1.MinValue = 0;
            this.trackBarMaxMin1.Name = "trackBarMaxMin1";
            this.trackBarMaxMin1.Size = new System.Drawing.Size(87, 290);
            this.trackBarMaxMin1.TabIndex = 0;
            this.trackBarMaxMin1.UpperRange = 10000;
            this.trackBarMaxMin1.UpperRangeChanged += new System.EventHandler(this.trackBarMaxMin1_UpperRangeChanged);
            this.trackBarMaxMin1.LowerRangeChanged += new System.EventHandler(this.trackBarMaxMin1_LowerRangeChanged);
            // 
            // _lblMax
            // 
            this._lblMax.AutoSize = true;
            this._lblMax.BackColor = System.Drawing.Color.Transparent;
            this._lblMax.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblMax.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblMax.Location = new System.Drawing.Point(1, 7);
            this._lblMax.Name = "_lblMax";
            this._lblMax.Size = new System.Drawing.Size(24, 12);
            this._lblMax.TabIndex = 2;
            this._lblMax.Text = "Max";
            // 
            // _lblMin
            // 
            this._lblMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._lblMin.AutoSize = true;
            this._lblMin.BackColor = System.Drawing.Color.Transparent;
            this._lblMin.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblMin.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblMin.Location = new System.Drawing.Point(1, 329);
            this._lblMin.Name = "_lblMin";
            this._lblMin.Size = new System.Drawing.Size(21, 12);
            this._lblMin.TabIndex = 2;
            this._lblMin.Text = "Min";
            // 
            // TrackBarMaxMinTextbox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._txtMin);
            this.Controls.Add(this._txtMax);
            this.Controls.Add(this.trackBarMaxMin1);
            this.Controls.Add(this._lblMax);
            this.Controls.Add(this._lblMin);
            this.Name = "TrackBarMaxMinTextbox";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(95, 350);
            this.Load += new System.EventHandler(this.TrackBarMaxMinTextbox_Load);
            this.Resize += new System.EventHandler(this.TrackBarMaxMinTextbox_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
