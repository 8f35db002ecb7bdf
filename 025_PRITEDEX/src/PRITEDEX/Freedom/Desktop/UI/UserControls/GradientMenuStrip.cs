/*
 * A menu strip whose background is painted normally first and then by a GradientPainter bound to
 * this strip, preset with two light grey start and end colours. The painter is created once in the
 * constructor and exposed read-only, so its colours can be changed but the instance cannot be
 * replaced.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Desktop.UI.Drawing;

namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
    public class GradientMenuStrip : MenuStrip
    {
        private readonly GradientPainter _gradientPainter;

        public GradientMenuStrip()
        {
            BackColor = Color.Black;

            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            // ResizeRedraw repaints the whole strip on resize, so the gradient is redrawn over the
            // new size.
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            Padding = new Padding(4, 4, 4, 4);
            RenderMode = ToolStripRenderMode.Professional;
            _gradientPainter = new GradientPainter(this)
                                   {
                                       GradientStartColor = Color.FromArgb(255, 200, 200, 215),
                                       GradientEndColor = Color.FromArgb(255, 220, 220, 225)
                                   };
        }

        [Browsable(true)]
        public GradientPainter GradientPainter
        {
            get { return _gradientPainter; }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Runs after the base call so the gradient is drawn over the black base background.
            _gradientPainter.OnPaintBackground(e);
        }
    }
}
