/*
 * Shows a UIImage through an inner PictureBox, whose bounds serve as this view's Frame.
 */
using CoreGraphics;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIKit
{
    public class UIImageView
        : UIView
    {
        private readonly PictureBox _pictureBox;
        private UIImage _image;

        public UIImageView()
            : base()
        {
            _pictureBox = new PictureBox();
            Controls.Add(_pictureBox);
            this.AutoSize = true;
        }

        public UIImage Image
        {
            get => _image; 
            set 
            {
                _image = value;

                if (_image != null)
                {
                    _pictureBox.Image = _image.CGImage.Image;
                    // Centres the image vertically within the current height: a height of 100 and
                    // an image height of 40 give y = 30. The frame then takes the image's full
                    // size.
                    nfloat y = ((nfloat)this.Height - _image.Size.Height) / (nfloat)2;
                    this.Frame = new CGRect(this.Frame.X, y, _image.Size.Width, _image.Size.Height);
                }
                
            }
        }

        public override CGRect Frame
        {
            get => (CGRect)_pictureBox.Bounds;
            // Writes go to the PictureBox's bounds, not to this control's own bounds.
            set => _pictureBox.Bounds = UIView.RectangleFromCGRect(value);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIImageView));
            this.SuspendLayout();
            // 
            // UIImageView
            // 
            this.Frame = (CGRect)((System.Drawing.RectangleF)(resources.GetObject("$this.Frame")));
            this.Name = "UIImageView";
            this.Size = new System.Drawing.Size(1259, 880);
            this.ResumeLayout(false);

        }
    }
}
