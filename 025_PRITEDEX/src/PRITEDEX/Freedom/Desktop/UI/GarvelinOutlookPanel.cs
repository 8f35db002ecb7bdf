/*
 * Stacks content controls as Outlook-style panels docked to the top, each wrapped by AddPanel in a
 * nested collapsible panel with a header strip. Clicking a panel expands it and queues it as
 * opened. SetupPanels shrinks every panel to its minimum height and, while the stack is taller
 * than the host, collapses the oldest opened panels first, then gives the leftover height to the
 * panel at the head of the queue. Collapsing and expanding only change a panel's minimum and
 * maximum height, which the layout pass reads back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class GarvelinOutlookPanel : Panel
    {
        /// <summary>
        /// Opened panels in click order, oldest at the head, which SetupPanels both extends and
        /// collapses first. A panel clicked twice is queued twice.
        /// </summary>
        private Queue<GarvelinCollapsiblePanel> _openedPanels = new Queue<GarvelinCollapsiblePanel>();

        /// <summary>
        /// Hides the public Controls so callers add content through AddPanel, which keeps every
        /// child a GarvelinCollapsiblePanel as SetupPanels assumes.
        /// </summary>
        private new ControlCollection Controls
        {
            get { return base.Controls; }
        }

        public void AddPanel(UserControl control)
        {
            GarvelinCollapsiblePanel panel = new GarvelinCollapsiblePanel(control);
            panel.Click += new EventHandler(panel_StateChanged);
            this.Controls.Add(panel);
        }

        private void panel_StateChanged(object sender, EventArgs e)
        {
            GarvelinCollapsiblePanel panel = sender as GarvelinCollapsiblePanel;
            // Collapsed acts only on a change, so clicking an open panel again keeps its size but
            // still queues it again.
            panel.Collapsed = false;
            _openedPanels.Enqueue(panel);
        }

        private void SetupPanels(GarvelinCollapsiblePanel panel)
        {
            SuspendLayout();

            if (panel == null)
            {
                if (_openedPanels.Count > 0)
                    panel = _openedPanels.Peek();

                if (_openedPanels.Count == 0 && Controls.Count > 0)
                    (Controls[0] as GarvelinCollapsiblePanel).Collapsed = false;

                // Reduce panel sizes to fit
                int totalHeight = 0;
                // Example with HeaderHeight 30 and content minimum 100: two open panels (130 each)
                // and one collapsed (30) sum to 290. A 300-high host gives the head panel 10 more.
                // A 250-high host dequeues and collapses the oldest, and the next pass sums 190.
                do
                {
                    totalHeight = 0;

                    foreach (var control in Controls)
                    {
                        var cp = control as GarvelinCollapsiblePanel;
                        // Casts every child; any control that is not a GarvelinCollapsiblePanel
                        // makes cp null here.
                        cp.Height = cp.MinimumSize.Height;
                        totalHeight += cp.MinimumSize.Height;
                    }

                    if (totalHeight <= Height)
                    {
                        // Extend the one in focus
                        panel.Height += (Height - totalHeight);
                    }
                    else
                    {
                        // With one or no opened panel left nothing more can collapse, so zeroing
                        // the total ends the loop even though the stack still overflows.
                        if (_openedPanels.Count > 1)
                            _openedPanels.Dequeue().Collapsed = true;
                        else
                            totalHeight = 0;
                    }

                } while (totalHeight > Height);



                ResumeLayout();
            }
        }

        private class GarvelinCollapsiblePanel : Panel
        {
            private UserControl _contentPane;
            private bool _collapsed;

            public UserControl ContentPane
            {
                get
                {
                    return _contentPane;
                }
                set
                {
                    // Clearing first keeps a single content control under the header.
                    base.Controls.Clear();
                    value.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    // Sized from the panel less the header and placed below it; the anchors keep
                    // it filling the body as the panel resizes.
                    value.Size = new Size(this.Width, this.Height - HeaderHeight);
                    value.Location = new Point(0, HeaderHeight);
                    // Expand reads these limits, so an open panel is at least HeaderHeight plus
                    // 100 high.
                    value.MinimumSize = new Size(0, 100);
                    value.MaximumSize = new Size(65536, 65536);
                    _contentPane = value;
                    base.Controls.Add(value);
                }
            }

            /// <summary>
            /// Redirects child access to the content control, so controls added here land below the
            /// header.
            /// </summary>
            public new ControlCollection Controls
            {
                get
                {
                    return ContentPane.Controls;
                }
            }

            public int HeaderHeight { get; set; }

            public bool Collapsed
            {
                get
                {
                    return _collapsed;
                }
                set
                {
                    if (_collapsed != value)
                    {
                        if (value)
                            Collapse();
                        else
                            Expand();
                    }
                }
            }

            public GarvelinCollapsiblePanel(UserControl contentPanel)
            {
                // Set before ContentPane, whose setter reads it to offset the content.
                HeaderHeight = 30;

                Dock = DockStyle.Top;
                Margin = new Padding(0, 0, 0, 0);

                ContentPane = contentPanel;

                Collapse();
            }

            protected override void OnPaintBackground(PaintEventArgs e)
            {
                base.OnPaintBackground(e);

                // Paints the header as a vertical red-to-blue gradient over the normal background.
                using (LinearGradientBrush brush = new LinearGradientBrush(new Point(0, 0), new Point(0, HeaderHeight), Color.Red, Color.Blue))
                {
                    e.Graphics.FillRectangle(brush, new Rectangle(0, 0, Width, HeaderHeight));
                }
            }

            /// <summary>
            /// Pins the height to the header, so a collapsed panel shows only its header.
            /// </summary>
            private void Collapse()
            {
                MinimumSize = new Size(ContentPane.MinimumSize.Width, HeaderHeight);
                MaximumSize = new Size(ContentPane.MaximumSize.Width, HeaderHeight);
                _collapsed = true;
            }

            /// <summary>
            /// With the defaults the height may range from 130 up to 65566.
            /// </summary>
            private void Expand()
            {
                MinimumSize = new Size(ContentPane.MinimumSize.Width, HeaderHeight + ContentPane.MinimumSize.Height);
                MaximumSize = new Size(ContentPane.MaximumSize.Width, HeaderHeight + ContentPane.MaximumSize.Height);
                _collapsed = false;
            }
        }
    }
}
