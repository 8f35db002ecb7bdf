/*
 * Fills a control's client area with a top-to-bottom gradient between two colours. Changing either
 * colour invalidates the control so that it repaints.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI.Drawing
{
    /// <summary>
    /// Paints a control's background as a vertical gradient; the control calls OnPaintBackground
    /// from its own.
    /// </summary>
    public class GradientPainter
    {
        private readonly Control _control;
        private Color _gradientStartColor;
        private Color _gradientEndColor;

        public GradientPainter(Control control)
        {
            _control = control;
        }

        public Color GradientStartColor
        {
            get { return _gradientStartColor; }
            // Invalidate makes the control repaint, which redraws the gradient with the new
            // colour.
            set { _gradientStartColor = value; _control.Invalidate(); }
        }

        public Color GradientEndColor
        {
            get { return _gradientEndColor; }
            set { _gradientEndColor = value; _control.Invalidate(); }
        }

        public void OnPaintBackground(PaintEventArgs e)
        {
            Rectangle bounds = _control.ClientRectangle;
            // A zero-size client area occurs, for example, when the window is minimised, and
            // LinearGradientBrush throws for an empty rectangle, so nothing is painted then.
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;

            // A new brush is made and disposed on every paint because it depends on the current
            // bounds.
            using (var brush = new LinearGradientBrush(bounds, _gradientStartColor, _gradientEndColor, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, bounds);
            }
        }
    }
}
