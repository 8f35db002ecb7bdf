/*
 * Draws a tab strip by hand. SetTabSize narrows a requested item size so all tabs fit the client
 * width, but never below a minimum. OnPaint lays each tab at that fitted width and calls
 * OnDrawItem, which draws the rounded tab, icon and text. Pages marked hidden draw nothing but
 * keep their slot. Selection changes deactivate the previous GarvelinTabPage and activate the new
 * one, and adding or removing a page sets or clears its Owner.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using PRITEDEX.Freedom.Domain;
using System.Drawing.Drawing2D;
using Garvelin.Desktop.Controls;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// Owner-drawn tab strip that shrinks tab widths to fit, hides chosen tabs, and forwards select
    /// and deselect to GarvelinTabPage.
    /// </summary>
    public class GarvelinTabControl : TabControl
    {
        /// <summary>
        /// Kept so SetTabSize can detach and reattach the same delegate.
        /// </summary>
        private EventHandler _resizeHandler;
        /// <summary>
        /// The requested size; base.ItemSize holds the fitted size that drawing uses.
        /// </summary>
        private Size _itemSize;
        private readonly List<GarvelinTabPage> _hiddenTabPages = new List<GarvelinTabPage>();
        /// <summary>
        /// The page last activated, so the next selection change can deactivate it.
        /// </summary>
        private GarvelinTabPage _lastActiveTab;

        public GarvelinTabControl()
            :base()
        {
            // UserPaint makes the control run OnPaint, where the tabs are drawn.
            SetStyle(ControlStyles.UserPaint, true);

            DrawMode = TabDrawMode.OwnerDrawFixed;

            IconSize = new Size(16, 16);
            // Set before ItemSize because that setter runs SetTabSize, which clamps to this
            // minimum.
            MinimumItemSize = new Size(100, 20);
            ItemSize = new Size(200, 20);
            SizeMode = TabSizeMode.Fixed;

            _resizeHandler = (a, b) => SetTabSize();
            this.Resize += _resizeHandler;

            // Adding or removing pages changes the count that the width is divided by.
            this.ControlAdded += new ControlEventHandler((a, b) => SetTabSize());
            this.ControlRemoved += new ControlEventHandler((a, b) => SetTabSize());
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // Replaces the constructor's size once the control exists; the setter refits the tabs.
            ItemSize = new Size(180, 26);
            // The page selected before the handle existed gets no index change under Mono, so it is
            // activated (its toolbar actions shown) here.
            OnSelectedIndexChanged(EventArgs.Empty);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            using (var texture = new SolidBrush(GarvelinTheme.ToolbarGradient2))
            {
                pevent.Graphics.FillRectangle(texture, pevent.ClipRectangle);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = 2;
            int y = Padding.Y;
           // Draws each tab by hand; x steps by base.ItemSize, the width after
           // fitting.
           for (int i = 0; i < TabPages.Count; i++)
            {
                Rectangle r = new Rectangle(x, y, base.ItemSize.Width, base.ItemSize.Height + 10);
                if (i == 0)
                {
                    // Tab 0 starts at x = 2 but still ends at the fitted width. With width 150 it
                    // spans 2 to 150 before the 2-pixel inset on each side, and tab 1 starts at
                    // 150.
                    r.Width -= x; 
                }
                r.Inflate(-2, 0);
                if (SelectedIndex == i)
                {
                    r.Y -= 2;
                    this.OnDrawItem(new DrawItemEventArgs(e.Graphics, GarvelinTheme.TabFont, r, i, DrawItemState.Selected));
                }
                else
                {
                    this.OnDrawItem(new DrawItemEventArgs(e.Graphics, GarvelinTheme.TabFont, r, i, DrawItemState.Default));
                }
                // Advances even for hidden pages, so a hidden tab leaves an empty slot.
                x = base.ItemSize.Width * (i + 1);
            }
        }
        
        #region Properties

        protected override bool ShowFocusCues
        {
            get
            {
                return false;
            }
        }

        public Size IconSize
        {
            get; set;
        }

        public new Size ItemSize
        {
            get
            {
                return _itemSize;
            }
            set
            {
                _itemSize = value;
                SetTabSize();
            }
        }

        private void SetTabSize()
        {
            // Detached so any Resize raised while base.ItemSize is applied does not call back into
            // this method.
            Resize -= _resizeHandler;

            var itemSize = ItemSize;
            // Example: width 180 with 5 tabs in a 600-pixel client needs 900, so each tab gets
            // 120. With 8 tabs the 75 that results is raised to the 100 minimum. With no tabs the
            // product is 0 and no division happens.
            if (itemSize.Width * TabPages.Count > ClientRectangle.Width)
            {
                itemSize.Width = ClientRectangle.Width / TabPages.Count;
            }

            if (itemSize.Width < MinimumItemSize.Width)
            {
                itemSize.Width = MinimumItemSize.Width;
            }

            if (itemSize != base.ItemSize)
                base.ItemSize = itemSize;
   
            Resize += _resizeHandler;
        }

        public void SetTabPageVisibility(GarvelinTabPage tp, bool visible)
        {
            // Pages not in TabPages are ignored, and a page is listed at most once.
            if (TabPages.Contains(tp))
            {
                if (visible)
                {
                    if (_hiddenTabPages.Contains(tp))
                        _hiddenTabPages.Remove(tp);
                }
                else
                {
                    if (!_hiddenTabPages.Contains(tp))
                        _hiddenTabPages.Add(tp);
                }
            }
        }

        public new TabAlignment Alignment
        {
            get
            {
                return base.Alignment;
            }
            set
            {
                // Left and Right are ignored, keeping the horizontal layout that OnPaint assumes.
                if (value == TabAlignment.Top || value == TabAlignment.Bottom)
                {
                    base.Alignment = value;
                }
            }
        }

        public Size MinimumItemSize
        {
            get; set;
        }

        /// <summary>
        /// These colours are read from the theme on each access and have no setter.
        /// </summary>
        public Color ActiveGradientColor
        {
            get
            {
                return GarvelinTheme.ActiveItemGradient1;
            }
        }

        public Color ActiveGradientColor2
        {
            get
            {
                return GarvelinTheme.ActiveItemGradient2;
            }
        }

        public Color InactiveGradientColor
        {
            get
            {
                return GarvelinTheme.InactiveItemGradient1;
            }
        }

        public Color InactiveGradientColor2
        {
            get
            {
                return GarvelinTheme.InactiveItemGradient2;
            }
        }

        #endregion

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // The old page hides its toolbar actions before the new page shows its own.
            if (_lastActiveTab != null)
                _lastActiveTab.OnDeactivated(e);

            // A selected page that is not a GarvelinTabPage leaves nothing active.
            _lastActiveTab = SelectedTab as GarvelinTabPage;

            if (_lastActiveTab != null)
                _lastActiveTab.OnActivated(e);

            // Base runs last, so SelectedIndexChanged handlers see the new page already activated.
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);

            GarvelinTabPage page = e.Control as GarvelinTabPage;
            if (page != null)
            {
                // GarvelinTabPage.Visible reads Owner to tell whether the page is shown.
                page.Owner = this;
                // The first page added is activated here as the current selection.
                if (TabPages.Count == 1)
                    OnSelectedIndexChanged(EventArgs.Empty);
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);

            GarvelinTabPage page = e.Control as GarvelinTabPage;
            // Cleared so Visible reports the removed page as hidden.
            if (page != null)
                page.Owner = null;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            TabPage tabPage = TabPages[e.Index];
            GarvelinTabPage garvelinPage = tabPage as GarvelinTabPage;

            // Hidden pages draw nothing; pages that are not GarvelinTabPage become null here and
            // are drawn.
            if (_hiddenTabPages.Contains(garvelinPage))
                return;
            
            Rectangle r = e.Bounds;

            // The first draw runs OnLoad, which adds the page's toolbar actions and hides them;
            // this is skipped in the designer.
            if (garvelinPage != null && !garvelinPage.Loaded & !DesignMode)
                garvelinPage.OnLoad(EventArgs.Empty);

            // The selected tab is drawn at its given height and every other tab 3 pixels taller.
            if (e.State == DrawItemState.Selected)
            {

                DrawTab(e.Graphics, r, e.Index);
                r.Height += 3;
            }
            else
            {
                r.Height += 3;
                DrawTab(e.Graphics, r, e.Index);
            }

            if (garvelinPage != null && garvelinPage.Icon != null)
            {
                // Centres the icon in the item height. With height 26 and a 16-pixel icon the
                // spacing is 5, so the icon sits 5 pixels in from the tab's left and 7 pixels down
                // after the 2-pixel offset.
                int iconSpacing = (base.ItemSize.Height - IconSize.Height) / 2;
                Point iconImageLocation = new Point(iconSpacing, iconSpacing);
                iconImageLocation.Offset(r.Location.X, 2);
                e.Graphics.DrawImage(garvelinPage.Icon, new Rectangle(iconImageLocation, IconSize));
            }

            // Draw Text to the right of the icon
            var font = GarvelinTheme.TabFont;
            var stringSize = e.Graphics.MeasureString(tabPage.Text, font);

            var stringDisplaySize = new Size((int)stringSize.Width + 1, (int)stringSize.Height + 1);

            // Text starts after the icon with its spacing on both sides, 26 − 16 + 16 = 26 pixels
            // in for the values above, and is centred vertically.
            var stringDisplayLocation = new Point(base.ItemSize.Height - IconSize.Height + IconSize.Width, (base.ItemSize.Height - stringDisplaySize.Height) / 2);

            // The check is relative to the tab, before the offset; text that would pass the tab's
            // right edge is cut to the tab width.
            if (stringDisplayLocation.X + stringDisplaySize.Width > r.Width)
                stringDisplaySize.Width = r.Size.Width - stringDisplayLocation.X;

            stringDisplayLocation.Offset(r.Location.X, 2);

            Rectangle sr = new Rectangle(stringDisplayLocation, stringDisplaySize);

            if (e.State == DrawItemState.Selected)
            {
                using (SolidBrush brush = new SolidBrush(GarvelinTheme.ActiveTabText))
                {   
                    e.Graphics.DrawString(tabPage.Text, font, brush, sr);
                }
            }
            else
            {
                using (SolidBrush brush = new SolidBrush(GarvelinTheme.InactiveTabText))
                {
                    e.Graphics.DrawString(tabPage.Text, font, brush, sr);
                }
            }
        }

        private void DrawTab(Graphics g, Rectangle tabBounds, int tabIndex)
        {
            bool active = tabIndex == SelectedIndex;

            int cornerRadius = 4;
            
            using (GraphicsPath gp = new GraphicsPath())
            {
                // Draw start corners
                Rectangle round = new Rectangle(0, tabBounds.Top, cornerRadius * 2, cornerRadius * 2);
                // Both top corners are quarter arcs of radius 4: this one runs from the left side
                // to the top, the next from the top to the right side.
                round.X = tabBounds.Left;
                gp.AddArc(round, 180, 90);

                // Draw end corners
                    round.X = tabBounds.Right - round.Width;

                    gp.AddArc(round, 270, 90);

                // Inactive tabs close with straight sides down to the bottom.
                if (!active)
                {
                    gp.AddLine(new Point(tabBounds.Right, tabBounds.Top + cornerRadius), new Point(tabBounds.Right, tabBounds.Bottom));
                    gp.AddLine(new Point(tabBounds.Left, tabBounds.Bottom), new Point(tabBounds.Left, tabBounds.Bottom - cornerRadius));
                }
                else
                {
                    // The active tab flares outward at its base: this arc's box sits just right of
                    // the tab, 7 pixels above its bottom.
                    round.Y = tabBounds.Bottom - round.Height - 7;
                    round.X = tabBounds.Right;
                    gp.AddArc(round, 180, -90);
                    // Tab 0 gets a straight left edge; other tabs get a mirrored flare in a box
                    // just left of the tab.
                    if (tabIndex == 0)
                    {
                        gp.AddLine(new Point(tabBounds.Left, tabBounds.Bottom), new Point(tabBounds.Left, tabBounds.Bottom - cornerRadius));
                    }
                    else
                    {
                        round.X = tabBounds.Left - round.Width;

                        gp.AddArc(round, 90, -90);
                    }
                }

                gp.CloseFigure();


                if (active)
                    using (Brush tabBack = GarvelinTheme.GetActiveTabBackBrush(tabBounds.Size))
                    {
                        g.FillPath(tabBack, gp);
                    }
                else
                    using (Brush tabBack = GarvelinTheme.GetInactiveTabBackBrush(tabBounds.Size))
                    {
                        g.FillPath(tabBack, gp);
                    }

                // Both states are outlined in the active text colour.
                using (Pen pen = new Pen(GarvelinTheme.ActiveTabText))
                {
                    g.DrawPath(pen, gp);
                }
            }   
        }
    }
}
