/*
 * Draws tool strips, panels, separators, image margins and button and menu-item backgrounds with
 * colours and brushes from GarvelinTheme, and leaves other parts to the professional renderer.
 * GarvelinToolStrip instances get the theme gradient and highlighted checked items. Other strips
 * keep the default background and highlight only selected items. Each override disposes its brush
 * or pen when it finishes painting.
 */
using Garvelin.Desktop.Controls;
using System.Drawing;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
    class GarvelinToolStripRenderer : ToolStripProfessionalRenderer
    {
        public GarvelinToolStripRenderer() {
            // Square corners, so the strip's corners are not rounded off.
            RoundedEdges = false;
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e) {
            // Only GarvelinToolStrip gets the theme gradient. Other strips keep the default
            // background.
            if (e.ToolStrip is GarvelinToolStrip) {
                using (var brush = GarvelinTheme.GetToolbarBrush(e.ToolStrip.Size)) {
                    e.Graphics.FillRectangle(brush, new Rectangle(new Point(0, 0), e.ToolStrip.Size));
                }
            } else {
                base.OnRenderToolStripBackground(e);
            }
        }

        /// <summary>
        /// Every tool strip panel gets the control background brush, whatever strip it holds.
        /// </summary>
        protected override void OnRenderToolStripPanelBackground(ToolStripPanelRenderEventArgs e) {
            using (var brush = GarvelinTheme.GetControlBackGroundBrush(e.ToolStripPanel.Size)) {
                e.Graphics.FillRectangle(brush, new Rectangle(new Point(0, 0), e.ToolStripPanel.Size));
            }
        }

        /// <summary>
        /// Overridden with an empty body, so the base border is never painted.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e) {
            // Do not draw a border
        }

        /// <summary>
        /// The separator is a 2-pixel bar centred across the item and inset by 2 pixels at each
        /// end.
        /// </summary>
        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e) {
            using (var brush = new SolidBrush(GarvelinTheme.InactiveItemGradient1)) {
                Rectangle bounds;
                if (e.Vertical) {
                    // For a vertical separator 6 wide and 24 high this gives x = 6 / 2 - 1 = 2, y
                    // = 2, width 2, height 20.
                    bounds = new Rectangle(e.Item.Bounds.Width / 2 - 1, 2, 2, e.Item.Bounds.Height - 4);
                } else {
                    // For a horizontal separator 100 wide and 6 high this gives x = 2, y = 2,
                    // width 96, height 2.
                    bounds = new Rectangle(2, e.Item.Bounds.Height / 2 - 1, e.Item.Bounds.Width - 4, 2);
                }
                e.Graphics.FillRectangle(brush, bounds);
            }
        }

        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e) {
            // The brush is sized to the affected margin, but the fill starts at the origin rather
            // than at the margin's own location.
            using (var brush = GarvelinTheme.GetImageMarginBrush(e.AffectedBounds.Size)) {
                e.Graphics.FillRectangle(brush, new Rectangle(new Point(0, 0), e.AffectedBounds.Size));
            }
        }

        protected override void OnRenderItemBackground(ToolStripItemRenderEventArgs e) {
            base.OnRenderItemBackground(e);
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e) {
            var button = e.Item as ToolStripButton;
            // && binds tighter than ||, so a selected item is always highlighted, while checked
            // buttons are highlighted only on GarvelinToolStrip.
            if (e.Item.Selected || e.ToolStrip is GarvelinToolStrip && button != null && button.Checked) {
                var bounds = new Rectangle(Point.Empty, e.Item.Size);

                using (Brush b = new SolidBrush(GarvelinTheme.InactiveItemGradient2)) {
                    e.Graphics.FillRectangle(b, bounds);
                }
                // DrawRectangle draws one pixel past the rectangle's width and height, so
                // shrinking both by one keeps the outline inside the item.
                bounds.Width--;
                bounds.Height--;
                using (var p = new Pen(GarvelinTheme.InactiveItemGradient1, 1f)) {
                    e.Graphics.DrawRectangle(p, bounds);
                }
            } else {
                base.OnRenderButtonBackground(e);
            }
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e) {
            var menuitem = e.Item as ToolStripMenuItem;
            // The same highlight rule as buttons: selected always, checked menu items only on
            // GarvelinToolStrip.
            if (e.Item.Selected || e.ToolStrip is GarvelinToolStrip && menuitem != null && menuitem.Checked) {
                var bounds = new Rectangle(Point.Empty, e.Item.Size);

                using (Brush b = new SolidBrush(GarvelinTheme.InactiveItemGradient2)) {
                    e.Graphics.FillRectangle(b, bounds);
                }
                bounds.Width--;
                bounds.Height--;
                using (var p = new Pen(GarvelinTheme.InactiveItemGradient1, 1f)) {
                    e.Graphics.DrawRectangle(p, bounds);
                }
            } else if (e.Item.Pressed) {
                var bounds = new Rectangle(Point.Empty, e.Item.Size);
                using (Brush b = new SolidBrush(GarvelinTheme.InactiveItemGradient1)) {
                    e.Graphics.FillRectangle(b, bounds);
                }
            } else {
                base.OnRenderMenuItemBackground(e);
            }
        }
    }
}
