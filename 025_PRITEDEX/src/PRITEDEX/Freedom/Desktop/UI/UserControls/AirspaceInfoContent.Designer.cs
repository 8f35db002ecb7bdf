namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
    partial class AirspaceInfoContent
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
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this._lblName = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblDescription = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblICAO = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblClass = new Garvelin.Desktop.Controls.GarvelinLabel();
            this.SuspendLayout();
            // 
            // _lblName
            // 
            this._lblName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._lblName.BackColor = System.Drawing.Color.Transparent;
            this._lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblName.ForeColor = System.Drawing.SystemColors.ControlText;
            this._lblName.Location = new System.Drawing.Point(134, 1);
            this._lblName.MaximumSize = new System.Drawing.Size(280, 56);
            this._lblName.Name = "_lblName";
            this._lblName.Size = new System.Drawing.Size(188, 56);
            this._lblName.TabIndex = 1;
            this._lblName.Text = "YORKSHIRE UPPER AREA NORTH";
            // 
            // _lblDescription
            // 
            this._lblDescription.AutoSize = true;
            this._lblDescription.BackColor = System.Drawing.Color.Transparent;
            this._lblDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblDescription.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblDescription.Location = new System.Drawing.Point(3, 36);
            this._lblDescription.MaximumSize = new System.Drawing.Size(300, 15);
            this._lblDescription.Name = "_lblDescription";
            this._lblDescription.Size = new System.Drawing.Size(82, 15);
            this._lblDescription.TabIndex = 2;
            this._lblDescription.Text = "01500-02000";
            // 
            // _lblICAO
            // 
            this._lblICAO.AutoSize = true;
            this._lblICAO.BackColor = System.Drawing.Color.Transparent;
            this._lblICAO.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblICAO.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblICAO.Location = new System.Drawing.Point(3, 49);
            this._lblICAO.MaximumSize = new System.Drawing.Size(250, 36);
            this._lblICAO.Name = "_lblICAO";
            this._lblICAO.Size = new System.Drawing.Size(36, 13);
            this._lblICAO.TabIndex = 1;
            this._lblICAO.Text = "EGAC";
            // 
            // _lblClass
            // 
            this._lblClass.AutoSize = true;
            this._lblClass.BackColor = System.Drawing.Color.Transparent;
            this._lblClass.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblClass.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblClass.Location = new System.Drawing.Point(0, 1);
            this._lblClass.Name = "_lblClass";
            this._lblClass.Size = new System.Drawing.Size(128, 24);
            this._lblClass.TabIndex = 0;
            this._lblClass.Text = "Danger Area";
            // 
            // AirspaceInfoContent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this._lblName);
            this.Controls.Add(this._lblDescription);
            this.Controls.Add(this._lblICAO);
            this.Controls.Add(this._lblClass);
            this.MaximumSize = new System.Drawing.Size(340, 96);
            this.MinimumSize = new System.Drawing.Size(284, 50);
            this.Name = "AirspaceInfoContent";
            this.Size = new System.Drawing.Size(325, 71);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Garvelin.Desktop.Controls.GarvelinLabel _lblClass;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblDescription;
        private System.Windows.Forms.ToolTip toolTip1;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblICAO;
        private Garvelin.Desktop.Controls.GarvelinLabel _lblName;
    }
}
