/*
 * A user control with a bold title label above a message label, auto-sized, with a single border
 * and a translucent pink background. It also carries a list of locations that callers set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Desktop.UI.Garvelin_Controls.NewGUI
{
    public class LayoutItem : UserControl
    {
        private IContainer components;
        public Label Title;
        public Label Message;
        public List<Location> Points { get; set;}

        public LayoutItem()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            Title = new Label();
            Message = new Label();
            SuspendLayout();
            // Title
            Title.AutoSize = true;
            Title.BackColor = Color.Transparent;
            Title.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            Title.ForeColor = Color.Black;
            Title.Location = new Point(3, 1);
            Title.Name = "Title";
            Title.Size = new Size(41, 13);
            Title.TabIndex = 0;
            Title.Text = "label1";
            // Message
            Message.AutoSize = true;
            Message.BackColor = Color.Transparent;
            Message.ForeColor = Color.Black;
            Message.Location = new Point(3, 31);
            Message.Name = "Message";
            Message.Size = new Size(35, 13);
            Message.TabIndex = 1;
            Message.Text = "label2";
            // LayoutItem
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            BackColor = Color.FromArgb(200, 255, 192, 255);
            BorderStyle = BorderStyle.FixedSingle;
            Controls.Add(Message);
            Controls.Add(Title);
            Name = "LayoutItem";
            Size = new Size(51, 49);
            ResumeLayout(false);
            PerformLayout();

        }
    }
}
