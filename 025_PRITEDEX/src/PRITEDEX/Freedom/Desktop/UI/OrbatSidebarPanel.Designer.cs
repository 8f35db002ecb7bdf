namespace PRITEDEX.Freedom.Desktop.UI
{
    partial class OrbatSidebarPanel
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnDisplayProps = new System.Windows.Forms.Button();
            this.tv = new TriStateTreeView();
            this.SuspendLayout();
            // 
            // btnDisplayProps
            // 
            this.btnDisplayProps.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDisplayProps.Location = new System.Drawing.Point(3, 85);
            this.btnDisplayProps.Name = "btnDisplayProps";
            this.btnDisplayProps.Size = new System.Drawing.Size(104, 23);
            this.btnDisplayProps.TabIndex = 1;
            this.btnDisplayProps.Text = "Display Properties";
            this.btnDisplayProps.UseVisualStyleBackColor = true;
            this.btnDisplayProps.Click += new System.EventHandler(this.btnDisplayProps_Click);
            // 
            // tv
            // 
            this.tv.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tv.CheckBoxes = true;
            this.tv.Location = new System.Drawing.Point(0, 0);
            this.tv.Name = "tv";
            this.tv.Size = new System.Drawing.Size(214, 79);
            this.tv.TabIndex = 0;
            this.tv.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterCheck);
            this.tv.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterCollapse);
            this.tv.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterExpand);
            this.tv.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterSelect);
            this.tv.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tv_NodeMouseClick);
            // 
            // OrbatSidebarPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnDisplayProps);
            this.Controls.Add(this.tv);
            this.MinimumSize = new System.Drawing.Size(0, 100);
            this.Name = "OrbatSidebarPanel";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.Size = new System.Drawing.Size(216, 111);
            this.Load += new System.EventHandler(this.OrbatSidebarPanel_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private TriStateTreeView tv;
        private System.Windows.Forms.Button btnDisplayProps;
    }
}
