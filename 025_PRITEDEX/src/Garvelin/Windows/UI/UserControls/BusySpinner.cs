using System.Drawing;
using System.Windows.Forms;
using Garvelin.Windows.UI.Properties;

namespace Garvelin.Windows.UI.UserControls
{
    /// <summary>
    /// A small turning wheel that shows work in progress; it turns, and is visible, only while
    /// syncing.
    /// </summary>
    public class BusySpinner : UserControl
    {
        private readonly Timer _timer;
        private readonly Image _image;
        private float _angle;

        public BusySpinner()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor, true);
            _image = Resources.BusySpinner;
            _timer = new Timer { Interval = 100 };
            _timer.Tick += (s, e) =>
            {
                _angle = (_angle + 30) % 360;
                Invalidate();
            };
            Visible = false;
        }

        public void SetSyncing(bool syncing)
        {
            _timer.Enabled = syncing;
            Visible = syncing;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.TranslateTransform(Width / 2f, Height / 2f);
            e.Graphics.RotateTransform(_angle);
            e.Graphics.DrawImage(_image, -Width / 2f, -Height / 2f, Width, Height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
