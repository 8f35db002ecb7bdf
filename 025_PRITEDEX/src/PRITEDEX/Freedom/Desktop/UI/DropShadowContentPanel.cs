using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// A panel that draws its content area with a rounded drop shadow.
    /// </summary>
    public class DropShadowContentPanel : GarvelinPanel
    {
        private int _shadowOffSet = 5;
        private int _roundCornerRadius = 4;
        private int _borderWidth = 1;

        /// <summary>
        /// Initialises a new instance of the DropShadowContentPanel class.
        /// </summary>
        public DropShadowContentPanel()
        {

        }

        /// <summary>
        /// Gets or sets width of the shadow. This can be set to a maximum of Width and Height -2 in size.
        /// </summary>
        /// <value>The width of the drop shadow.</value>
        [Browsable(true)]
        [Category("Drop Shadow")]
        [DefaultValue(5)]
        public int ShadowOffSet
        {
            get { return _shadowOffSet; }
            set
            {
                _shadowOffSet = Math.Abs(value);
                this.Invalidate();
            }
        }


        /// <summary>
        /// Gets or sets the width of the shadow corners. This can be set to a maximum of Width and Height -2 in size.
        /// </summary>
        /// <value>The width of the drop shadow corners.</value>
        [Browsable(true)]
        [Category("Drop Shadow")]
        [DefaultValue(4)]
        public int RoundCornerRadius
        {
            get { return _roundCornerRadius; }
            set
            {
                _roundCornerRadius = Math.Abs(value);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the border width.
        /// </summary>
        /// <value>The width of the border.</value>
        [Browsable(true)]
        [Category("Drop Shadow")]
        [DefaultValue(1)]
        public int BorderWidth
        {
            get { return _borderWidth; }
            set
            {
                _borderWidth = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Handles rendering the panel
        /// </summary>
        /// <param name="e">The paint event arguments</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Both sizes are capped at Width - 2 and Height - 2 so the content rectangle keeps at
            // least a pixel. For example, a 4 x 30 panel with offset 5 draws a shadow of 2.
            int shadow = Math.Min(Math.Min(_shadowOffSet, Width - 2), Height - 2);
            int roundCorner = Math.Min(Math.Min(_roundCornerRadius, Width - 2), Height - 2);

            // Nothing is painted unless the panel is wider and taller than one pixel.
            if (Width > 1 && Height > 1)
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                // The content sits at the origin. The shadow is the same size, shifted down and
                // right by the offset, so it shows only along the right and bottom edges.
                Rectangle rect = new Rectangle(0, 0, Width - shadow - 1, Height - shadow - 1);
                GraphicsPath shadowPath = GetRoundPath(new Rectangle(shadow, shadow, Width - shadow - 1, Height - shadow - 1), roundCorner);
                GraphicsPath path = GetRoundPath(rect, roundCorner);

                // The shadow is filled only with a positive corner radius. At zero, only the
                // content area is painted.
                if (roundCorner > 0)
                {
                    using (PathGradientBrush pgb = new PathGradientBrush(shadowPath))
                    {
                        // Clamp stops the gradient from tiling outside the shadow path's bounds.
                        pgb.WrapMode = WrapMode.Clamp;
                        ColorBlend cb = new ColorBlend(3);
                        cb.Colors = new Color[] { Color.Transparent, 
                            Color.FromArgb(240, Color.Black),
                            Color.FromArgb(240, Color.DimGray)};

                        // Position 0 is the path edge and 1 its centre, so the shadow fades in
                        // from transparent over the outer tenth.
                        cb.Positions = new float[] { 0.0f, 0.1f, 1.0f };
                        pgb.InterpolationColors = cb;
                        e.Graphics.FillPath(pgb, shadowPath);
                    }
                }

                // The content is filled after the shadow so it covers the overlapping part.
                e.Graphics.FillPath(SystemBrushes.Control, path);

            }
        }

        /// <summary>
        /// Gets or sets the drop shadow content.
        /// </summary>
        /// <value>The drop shadow content.</value>
        public Control DropShadowContent { get; set; }

        /// <summary>
        /// Gets the drop shadow round corners.
        /// </summary>
        /// <param name="r">The R.</param>
        /// <param name="depth">The depth.</param>
        private static GraphicsPath GetRoundPath(Rectangle r, int depth)
        {
            // Depth is the arc's bounding size, so the corner radius is depth / 2. A depth of 4
            // gives 2-pixel corners. Consecutive arcs are joined by straight edges.
            GraphicsPath graphPath = new GraphicsPath();

            graphPath.AddArc(r.X, r.Y, depth, depth, 180, 90);
            graphPath.AddArc(r.X + r.Width - depth, r.Y, depth, depth, 270, 90);
            graphPath.AddArc(r.X + r.Width - depth, r.Y + r.Height - depth, depth, depth, 0, 90);
            graphPath.AddArc(r.X, r.Y + r.Height - depth, depth, depth, 90, 90);
            // The left edge runs back up to where the first arc starts, depth / 2 below the top.
            graphPath.AddLine(r.X, r.Y + r.Height - depth, r.X, r.Y + depth / 2);

            return graphPath;
        }
    }
}
