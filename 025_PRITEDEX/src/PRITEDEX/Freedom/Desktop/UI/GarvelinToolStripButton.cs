/*
 * A toolbar button that always asks for a 32x32 size and shows its own tooltip through a separate
 * ToolTip object rather than the built-in automatic one. ShowToolTip takes the strip's screen
 * position, subtracts the owning form's location and adds the button's bounds, then moves the tip
 * down by a number of font heights chosen from the button's position in the strip. Hovering shows
 * a short tip; calling ShowToolTip(true) shows a longer one.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Garvelin.Desktop.Controls;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class GarvelinToolStripButton : ToolStripButton
    {
        public ToolTip ToolTip { get; private set; }
        public GarvelinToolStripButton(EventHandler handler)
            :base(string.Empty, null, handler)
        {
            // The automatic tooltip is turned off because ShowToolTip shows the text through the
            // ToolTip object instead.
            AutoToolTip = false;
            ToolTip = new ToolTip();
            ToolTipText = string.Empty;
        }

        public override Size GetPreferredSize(Size constrainingSize)
        {
            return new Size(32, 32);
        }

        protected override void OnMouseHover(System.EventArgs e)
        {
            base.OnMouseHover(e);
            ShowToolTip(false);
        }

        public void ShowToolTip(bool showingAll)
        {
            if (Available) {
                var owner = Parent;
                if (owner != null) {
                    var form = owner.FindForm();
                    if (form != null) {
                        var point = owner.PointToScreen(Point.Empty);
                        point.Offset(-form.Location.X, -form.Location.Y);
                        point.Offset(Bounds.Location);

                        int duration;
                        // Position in the strip, counted from 1. It sets how far down the tip is
                        // moved, so buttons next to each other get tips at different heights.
                        var order = owner.Items.IndexOf(this) + 1;
                        if (!showingAll) {
                            duration = 2500;
                            // Hides any tip still shown for this form before showing the hover
                            // tip.
                            ToolTip.Hide(form);
                            // Hover tips alternate between two rows: the first button gets 1 % 2 +
                            // 2 = 3 font heights, the second gets 2 % 2 + 2 = 2, and the pattern
                            // repeats.
                            order = order % 2 + 2;
                            point.X += Font.Height;
                        } else {
                            duration = 10000;
                            // When all tips are shown, buttons 1 to 4 get offsets of 0, 1, 2 and 3
                            // font heights, and the fifth gets 5 % 5 - 1 = -1, one row up.
                            order = order % 5 - 1;
                        }
                        point.Offset(0, Font.Height * order);

                        ToolTip.Show(this.ToolTipText, GarvelinMainForm.Instance, point, duration);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the base ToolTipText, so the base class never sees this text and the only tip
        /// shown is the one from ShowToolTip.
        /// </summary>
        public new string ToolTipText { get; set; }
    }
}
