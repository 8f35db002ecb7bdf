using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// A busy indicator: a ring of spokes, one of them highlighted, that turns one spoke every
    /// Interval milliseconds between Start and Stop.
    /// </summary>
    public class CircularProgressControl : Control
    {
        /// <summary>
        /// The way the highlighted spoke moves.
        /// </summary>
        public enum Direction
        {
            Clockwise,
            AntiClockwise
        }

        private const int SpokeCount = 12;
        private readonly Timer _timer = new Timer();
        private int _position;

        public CircularProgressControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            TickColor = Color.DimGray;
            Interval = 80;
            _timer.Tick += (sender, e) =>
            {
                _position = (_position + 1) % SpokeCount;
                Invalidate();
            };
        }

        #region Properties

        /// <summary>
        /// Milliseconds between two steps.
        /// </summary>
        public int Interval
        {
            get { return _timer.Interval; }
            set { _timer.Interval = Math.Max(1, value); }
        }

        public Direction Rotation { get; set; }

        /// <summary>
        /// The angle in degrees (clockwise from the right) of the first spoke.
        /// </summary>
        public int StartAngle { get; set; }

        public Color TickColor { get; set; }

        #endregion

        public void Start()
        {
            _timer.Start();
            Visible = true;
        }

        public void Stop()
        {
            _timer.Stop();
            Visible = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            float radius = Math.Min(ClientSize.Width, ClientSize.Height) / 2f - 2;
            if (radius <= 0)
                return;

            var centre = new PointF(ClientSize.Width / 2f, ClientSize.Height / 2f);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            for (int i = 0; i < SpokeCount; i++)
            {
                // The spokes fade behind the highlighted one, in the direction of travel.
                int behind = (_position - i + SpokeCount) % SpokeCount;
                int alpha = 255 - behind * (200 / SpokeCount);
                int step = Rotation == Direction.Clockwise ? i : -i;
                double angle = (StartAngle + step * 360.0 / SpokeCount) * Math.PI / 180;

                using (var pen = new Pen(Color.FromArgb(alpha, TickColor), Math.Max(2f, radius / 5)))
                {
                    pen.StartCap = pen.EndCap = LineCap.Round;
                    e.Graphics.DrawLine(pen,
                        centre.X + (float)(Math.Cos(angle) * radius / 2), centre.Y + (float)(Math.Sin(angle) * radius / 2),
                        centre.X + (float)(Math.Cos(angle) * radius), centre.Y + (float)(Math.Sin(angle) * radius));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();

            base.Dispose(disposing);
        }
    }
}
