using System.ComponentModel;
using System.Windows.Forms;

namespace Garvelin.Windows.UI.UsersAndGroups
{
    partial class MissionEditWindow
    {
        private IContainer components = null;

        private Button btnAddNewMember;

        private Button btnAddRemoveAssets;

        private Button btnAddAllMembers;

        private ToolTip toolTip1;

        private Button btnRemoveAllMembers;

        private Label lblMembers;

        private global::Garvelin.Windows.UI.Garvelin_Controls.ListControl listControlMembers;

        private Button btnArchive;

        private Button btnRestore;

        private ImageList imageList1;

        private Button btnMove;

        private TextBox txtFolderName;

        private Label lblPath;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new global::System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(global::Garvelin.Windows.UI.UsersAndGroups.MissionEditWindow));
            btnAddNewMember = new global::System.Windows.Forms.Button();
            btnAddRemoveAssets = new global::System.Windows.Forms.Button();
            btnAddAllMembers = new global::System.Windows.Forms.Button();
            toolTip1 = new global::System.Windows.Forms.ToolTip(components);
            btnRemoveAllMembers = new global::System.Windows.Forms.Button();
            lblMembers = new global::System.Windows.Forms.Label();
            btnArchive = new global::System.Windows.Forms.Button();
            imageList1 = new global::System.Windows.Forms.ImageList(components);
            btnRestore = new global::System.Windows.Forms.Button();
            btnMove = new global::System.Windows.Forms.Button();
            listControlMembers = new global::Garvelin.Windows.UI.Garvelin_Controls.ListControl();
            txtFolderName = new global::System.Windows.Forms.TextBox();
            lblPath = new global::System.Windows.Forms.Label();
            SuspendLayout();
            btnAddNewMember.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 10f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnAddNewMember.Location = new global::System.Drawing.Point(293, 82);
            btnAddNewMember.Name = "btnAddNewMember";
            btnAddNewMember.Size = new global::System.Drawing.Size(214, 40);
            btnAddNewMember.TabIndex = 2;
            btnAddNewMember.Text = "Add/Remove Member";
            btnAddNewMember.UseVisualStyleBackColor = true;
            btnAddNewMember.Click += new global::System.EventHandler(btnAddNewMember_Click);
            btnAddRemoveAssets.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 10f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnAddRemoveAssets.Location = new global::System.Drawing.Point(292, 243);
            btnAddRemoveAssets.Name = "btnAddRemoveAssets";
            btnAddRemoveAssets.Size = new global::System.Drawing.Size(214, 40);
            btnAddRemoveAssets.TabIndex = 3;
            btnAddRemoveAssets.Text = "Add/Remove Assets";
            btnAddRemoveAssets.UseVisualStyleBackColor = true;
            btnAddRemoveAssets.Click += new global::System.EventHandler(btnAddRemoveAssets_Click);
            btnAddAllMembers.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 10f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnAddAllMembers.Location = new global::System.Drawing.Point(292, 128);
            btnAddAllMembers.Name = "btnAddAllMembers";
            btnAddAllMembers.Size = new global::System.Drawing.Size(215, 40);
            btnAddAllMembers.TabIndex = 4;
            btnAddAllMembers.Text = "Add All Members";
            btnAddAllMembers.UseVisualStyleBackColor = true;
            btnAddAllMembers.Click += new global::System.EventHandler(btnAddAllMembers_Click);
            btnRemoveAllMembers.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 10f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnRemoveAllMembers.Location = new global::System.Drawing.Point(292, 174);
            btnRemoveAllMembers.Name = "btnRemoveAllMembers";
            btnRemoveAllMembers.Size = new global::System.Drawing.Size(215, 40);
            btnRemoveAllMembers.TabIndex = 5;
            btnRemoveAllMembers.Text = "Remove All Members";
            btnRemoveAllMembers.UseVisualStyleBackColor = true;
            btnRemoveAllMembers.Click += new global::System.EventHandler(btnRemoveAllMembers_Click);
            lblMembers.AutoSize = true;
            lblMembers.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25f, global::System.Drawing.FontStyle.Bold, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblMembers.Location = new global::System.Drawing.Point(12, 57);
            lblMembers.Name = "lblMembers";
            lblMembers.Size = new global::System.Drawing.Size(57, 13);
            lblMembers.TabIndex = 1;
            lblMembers.Text = "Members";
            btnArchive.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 10f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnArchive.ImageAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
            btnArchive.ImageIndex = 1;
            btnArchive.ImageList = imageList1;
            btnArchive.Location = new global::System.Drawing.Point(290, 358);
            btnArchive.Name = "btnArchive";
            btnArchive.Size = new global::System.Drawing.Size(217, 40);
            btnArchive.TabIndex = 7;
            btnArchive.Text = "Archive Operation";
            btnArchive.UseVisualStyleBackColor = true;
            btnArchive.Click += new global::System.EventHandler(btnArchive_Click);
            imageList1.ImageStream = (global::System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            imageList1.TransparentColor = global::System.Drawing.Color.Transparent;
            imageList1.Images.SetKeyName(0, "AddMissionIcon2x.png");
            imageList1.Images.SetKeyName(1, "ArchiveMissionIcon2x.png");
            imageList1.Images.SetKeyName(2, "DeleteFolderIcon2x.png");
            imageList1.Images.SetKeyName(3, "MoveMissionIcon2x.png");
            imageList1.Images.SetKeyName(4, "NewFolderIcon2x.png");
            imageList1.Images.SetKeyName(5, "RenameIcon2x.png");
            imageList1.Images.SetKeyName(6, "RestoreMissionIcon2x.png");
            btnRestore.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 10f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnRestore.ImageAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
            btnRestore.ImageIndex = 6;
            btnRestore.ImageList = imageList1;
            btnRestore.Location = new global::System.Drawing.Point(290, 404);
            btnRestore.Name = "btnRestore";
            btnRestore.Size = new global::System.Drawing.Size(217, 40);
            btnRestore.TabIndex = 8;
            btnRestore.Text = "Restore Operation";
            btnRestore.UseVisualStyleBackColor = true;
            btnRestore.Click += new global::System.EventHandler(btnRestore_Click);
            btnMove.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 10f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnMove.ImageAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
            btnMove.ImageIndex = 3;
            btnMove.ImageList = imageList1;
            btnMove.Location = new global::System.Drawing.Point(290, 312);
            btnMove.Name = "btnMove";
            btnMove.Size = new global::System.Drawing.Size(217, 40);
            btnMove.TabIndex = 6;
            btnMove.Text = "Move Operation";
            btnMove.UseVisualStyleBackColor = true;
            btnMove.Click += new global::System.EventHandler(btnMove_Click);
            listControlMembers.Anchor = global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left;
            listControlMembers.AutoScroll = true;
            listControlMembers.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            listControlMembers.Location = new global::System.Drawing.Point(15, 82);
            listControlMembers.Name = "listControlMembers";
            listControlMembers.Size = new global::System.Drawing.Size(260, 612);
            listControlMembers.TabIndex = 1;
            txtFolderName.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 12f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            txtFolderName.Location = new global::System.Drawing.Point(103, 9);
            txtFolderName.Name = "txtFolderName";
            txtFolderName.ReadOnly = true;
            txtFolderName.Size = new global::System.Drawing.Size(404, 26);
            txtFolderName.TabIndex = 0;
            lblPath.AutoSize = true;
            lblPath.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblPath.Location = new global::System.Drawing.Point(12, 15);
            lblPath.Name = "lblPath";
            lblPath.Size = new global::System.Drawing.Size(85, 13);
            lblPath.TabIndex = 1;
            lblPath.Text = "Operation Folder";
            base.AutoScaleDimensions = new global::System.Drawing.SizeF(96f, 96f);
            base.ClientSize = new global::System.Drawing.Size(523, 706);
            base.Controls.Add(txtFolderName);
            base.Controls.Add(btnMove);
            base.Controls.Add(btnRestore);
            base.Controls.Add(listControlMembers);
            base.Controls.Add(lblPath);
            base.Controls.Add(lblMembers);
            base.Controls.Add(btnArchive);
            base.Controls.Add(btnRemoveAllMembers);
            base.Controls.Add(btnAddAllMembers);
            base.Controls.Add(btnAddRemoveAssets);
            base.Controls.Add(btnAddNewMember);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "MissionEditWindow";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Mission";
            base.FormClosed += new global::System.Windows.Forms.FormClosedEventHandler(MissionEditWindow_FormClosed);
            base.Load += new global::System.EventHandler(Mission_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
