#pragma warning disable CS1591, SA1600

namespace PRITEDEX.Freedom.Desktop.UI
{
    partial class ScratchCardActivationForm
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
            _lblInfo = new System.Windows.Forms.Label();
            _txtVoucherCode = new System.Windows.Forms.TextBox();
            _btnActivate = new Garvelin.Desktop.Controls.GarvelinButton();
            _btnCancel = new Garvelin.Desktop.Controls.GarvelinButton();
            SuspendLayout();
            // 
            // _lblInfo
            // 
            _lblInfo.AutoSize = true;
            _lblInfo.Location = new System.Drawing.Point(32, 72);
            _lblInfo.Name = "_lblInfo";
            _lblInfo.Size = new System.Drawing.Size(476, 13);
            _lblInfo.TabIndex = 1;
            _lblInfo.Text = "Enter your Scratch Card number from underneath the scratch off panel to activate your subscription.";
            // 
            // _txtVoucherCode
            // 
            _txtVoucherCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            _txtVoucherCode.Location = new System.Drawing.Point(139, 108);
            _txtVoucherCode.MaxLength = 17;
            _txtVoucherCode.Name = "_txtVoucherCode";
            _txtVoucherCode.Size = new System.Drawing.Size(259, 31);
            _txtVoucherCode.TabIndex = 2;
            _txtVoucherCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            _txtVoucherCode.TextChanged += _txtVoucherCode_TextChanged;
            // 
            // _btnActivate
            // 
            _btnActivate.BackColor = System.Drawing.Color.FromArgb(234, 234, 239);
            _btnActivate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            _btnActivate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            _btnActivate.ForeColor = System.Drawing.SystemColors.WindowText;
            _btnActivate.Location = new System.Drawing.Point(400, 158);
            _btnActivate.Name = "_btnActivate";
            _btnActivate.Size = new System.Drawing.Size(108, 27);
            _btnActivate.TabIndex = 6;
            _btnActivate.Text = "GarvelinTitledForm._btnActivate";
            _btnActivate.UseVisualStyleBackColor = false;
            _btnActivate.Click += _btnActivate_Click;
            // 
            // _btnCancel
            // 
            _btnCancel.BackColor = System.Drawing.Color.FromArgb(234, 234, 239);
            _btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            _btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            _btnCancel.ForeColor = System.Drawing.SystemColors.WindowText;
            _btnCancel.Location = new System.Drawing.Point(35, 158);
            _btnCancel.Name = "_btnCancel";
            _btnCancel.Size = new System.Drawing.Size(108, 27);
            _btnCancel.TabIndex = 7;
            _btnCancel.Text = "GarvelinTitledForm._btnCancel";
            _btnCancel.UseVisualStyleBackColor = false;
            _btnCancel.Click += _btnCancel_Click;
            // 
            // ScratchCardActivationForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(540, 197);
            Controls.Add(_btnCancel);
            Controls.Add(_btnActivate);
            Controls.Add(_txtVoucherCode);
            Controls.Add(_lblInfo);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            Name = "ScratchCardActivationForm";
            Text = "Scratch Card Activation";
            Activated += ScratchCardActivationForm_Activated;
            Controls.SetChildIndex(_lblInfo, 0);
            Controls.SetChildIndex(_txtVoucherCode, 0);
            Controls.SetChildIndex(_btnActivate, 0);
            Controls.SetChildIndex(_btnCancel, 0);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label _lblInfo;
        private System.Windows.Forms.TextBox _txtVoucherCode;
        private Garvelin.Desktop.Controls.GarvelinButton _btnActivate;
        private Garvelin.Desktop.Controls.GarvelinButton _btnCancel;
    }
}

#pragma warning restore CS1591, SA1600
