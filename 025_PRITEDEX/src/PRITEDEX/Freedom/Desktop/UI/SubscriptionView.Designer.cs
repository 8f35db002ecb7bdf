using System.ComponentModel;
using System.Windows.Forms;

using Garvelin.Desktop.Controls;

namespace PRITEDEX.Freedom.Desktop.UI
{
	partial class SubscriptionView
	{
		private IContainer components = null;
		private GarvelinButton _btnClose;
		private GarvelinDataGridView dataGridList;
		private BindingSource bindingSource1;
		private GarvelinLabel _lblInstruction;
		System.Windows.Forms.DataGridViewCheckBoxColumn _colValid;
		System.Windows.Forms.DataGridViewTextBoxColumn _colIdentity;
		System.Windows.Forms.DataGridViewTextBoxColumn _colValidFrom;
		System.Windows.Forms.DataGridViewTextBoxColumn _colExpiry;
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SubscriptionView));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			
			this._btnClose = new GarvelinButton();
			this.dataGridList = new GarvelinDataGridView();
			this._colValid = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this._colIdentity = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._colValidFrom = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._colExpiry = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
			this._lblInstruction = new GarvelinLabel();
			((System.ComponentModel.ISupportInitialize)(this.dataGridList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
			this.SuspendLayout();
			// 
			// _btnClose
			// 
			this._btnClose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
			this._btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._btnClose.ForeColor = System.Drawing.SystemColors.WindowText;
			this._btnClose.Location = new System.Drawing.Point(567, 365);
			this._btnClose.Name = "_btnClose";
			this._btnClose.Size = new System.Drawing.Size(113, 28);
			this._btnClose.TabIndex = 2;
			this._btnClose.Text = "GarvelinTitledForm._btnClose";
			this._btnClose.UseVisualStyleBackColor = false;
			this._btnClose.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// dataGridList
			// 
			this.dataGridList.AllowUserToAddRows = false;
			this.dataGridList.AllowUserToDeleteRows = false;
			this.dataGridList.AllowUserToOrderColumns = true;
			this.dataGridList.AllowUserToResizeRows = false;
			this.dataGridList.AutoGenerateColumns = false;
			this.dataGridList.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridList.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("dataGridList.BackgroundImage")));
			this.dataGridList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dataGridList.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.dataGridList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this._colValid,
			this._colIdentity,
			this._colValidFrom,
			this._colExpiry});
			this.dataGridList.DataSource = this.bindingSource1;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.Color.Transparent;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(145)))), ((int)(((byte)(177)))), ((int)(((byte)(223)))));
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGridList.DefaultCellStyle = dataGridViewCellStyle1;
			this.dataGridList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dataGridList.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.dataGridList.Location = new System.Drawing.Point(12, 164);
			this.dataGridList.Name = "dataGridList";
			this.dataGridList.ReadOnly = true;
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.Color.White;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.White;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridList.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
			this.dataGridList.RowHeadersVisible = false;
			dataGridViewCellStyle3.BackColor = System.Drawing.Color.Transparent;
			dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(145)))), ((int)(((byte)(177)))), ((int)(((byte)(223)))));
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.WindowText;
			this.dataGridList.RowsDefaultCellStyle = dataGridViewCellStyle3;
			this.dataGridList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridList.Size = new System.Drawing.Size(668, 194);
			this.dataGridList.TabIndex = 4;
			this.dataGridList.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridList_CellFormatting);
			// 
			// _colValid
			// 
			this._colValid.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
			this._colValid.DataPropertyName = "Valid";
			this._colValid.HeaderText = "GarvelinTitledForm._colValid";
			this._colValid.Name = "_colValid";
			this._colValid.ReadOnly = true;
			this._colValid.Width = 137;
			// 
			// _colIdentity
			// 
			this._colIdentity.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this._colIdentity.DataPropertyName = "Name";
			this._colIdentity.HeaderText = "GarvelinTitledForm._colIdentity";
			this._colIdentity.Name = "_colIdentity";
			this._colIdentity.ReadOnly = true;
			// 
			// _colValidFrom
			// 
			this._colValidFrom.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this._colValidFrom.DataPropertyName = "Start";
			this._colValidFrom.HeaderText = "GarvelinTitledForm._colValidFrom";
			this._colValidFrom.Name = "_colValidFrom";
			this._colValidFrom.ReadOnly = true;
			this._colValidFrom.Width = 179;
			// 
			// _colExpiry
			// 
			this._colExpiry.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this._colExpiry.DataPropertyName = "Expiry";
			this._colExpiry.HeaderText = "GarvelinTitledForm._colExpiry";
			this._colExpiry.Name = "_colExpiry";
			this._colExpiry.ReadOnly = true;
			this._colExpiry.Width = 161;
			// 
			// bindingSource1
			// 
			this.bindingSource1.DataSource = typeof(PRITEDEX.Freedom.Domain.ISubscription);
			// 
			// _lblInstruction
			//
			this._lblInstruction.BackColor = System.Drawing.Color.Transparent;
			this._lblInstruction.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._lblInstruction.ForeColor = System.Drawing.SystemColors.WindowText;
			this._lblInstruction.Location = new System.Drawing.Point(15, 59);
			this._lblInstruction.Name = "_lblInstruction";
            this._lblInstruction.Size = new System.Drawing.Size(664, 102);
			this._lblInstruction.TabIndex = 30;
			this._lblInstruction.Text = "GarvelinTitledForm._lblInstruction";
			// 
			// SubscriptionView
			// 
			this.CancelButton = this._btnClose;
			this.ClientSize = new System.Drawing.Size(692, 405);
			this.Controls.Add(this.dataGridList);
			this.Controls.Add(this._lblInstruction);
			this.Controls.Add(this._btnClose);
			this.Name = "SubscriptionView";
			this.Text = "My Subscriptions";
			this.Controls.SetChildIndex(this._btnClose, 0);
			this.Controls.SetChildIndex(this._lblInstruction, 0);
			this.Controls.SetChildIndex(this.dataGridList, 0);
			((System.ComponentModel.ISupportInitialize)(this.dataGridList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
