/*
 * Toolbar for the main form that holds MenuAction items. AddButtons either appends actions or
 * inserts them ahead of the form's first toolbar item, turning null entries into separators.
 * SanitizeLayout then hides separators that would have nothing visible between them. The renderer,
 * 32-pixel images and tooltips are set once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class GarvelinToolStrip : ToolStrip
    {
        private readonly List<MenuAction> _rightPinnedActions = new List<MenuAction>();

        public GarvelinToolStrip()
            : base()
        {
            AllowItemReorder = false;
            GripStyle = ToolStripGripStyle.Hidden;
            this.Renderer = new GarvelinToolStripRenderer();
            ImageScalingSize = new Size(32, 32);
            this.Height = 32;
            ShowItemToolTips = true;
        }

        public void AddButtons(IEnumerable<MenuAction> actions, bool alignRight)
        {
            if (actions != null)
            {
                foreach (var ma in actions)
                {
                    var menuItem = ma == null ? new ToolStripSeparator() : ma.ToolbarItem;
                    if (alignRight)
                    {
                        Items.Add(menuItem);
                    }
                    else
                    {
                        // Needs the strip hosted on a GarvelinMainForm. If that item sits at index
                        // 5, the first action goes in at 4 and pushes it to 6, so the next action
                        // goes in at 5 and input order is kept.
                        Items.Insert(Items.IndexOf(((GarvelinMainForm)FindForm()).FirstToolbarItem.ToolbarItem) - 1, menuItem);
                    }
                }
            }

            SanitizeLayout();
        }

        public void SanitizeLayout()
        {
            int firstSeparator = 0;
            int lastSeparator = 0;
            int count = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                var sep = Items[i] as ToolStripSeparator;
                if (sep != null)
                {
                    // A separator shows only if a visible item came after the previous separator;
                    // lastSeparator stores the count at each one. For A, sep, sep, B, sep the
                    // second separator is hidden here and the last one after the loop, leaving A |
                    // B.
                    sep.Available = (count - lastSeparator) > 0;
                    lastSeparator = count;

                    if (sep.Available)
                        firstSeparator = i;
                }
                else
                    if (Items[i].Available)
                        count++;
            }

            // No visible item follows the last separator, so hide the last one left shown, whose
            // index firstSeparator holds.
            if (count == lastSeparator)
            {
                if (Items.Count > 0)
                    Items[firstSeparator].Available = false;
            }
        }

        private static void AddItemToToolBar(ToolStrip toolbar, ToolStripMenuItem menuItem)
        {
            // Walks a menu tree depth first and adds the toolbar item of each menu tagged with a
            // MenuAction, parents before children.
            MenuAction action = menuItem.Tag as MenuAction;
            if (action != null)
            {
                toolbar.Items.Add(action.ToolbarItem);
            }

            foreach (ToolStripItem childTsi in menuItem.DropDownItems)
            {
                ToolStripMenuItem childMenuItem = childTsi as ToolStripMenuItem;
                if (childMenuItem != null)
                {
                    AddItemToToolBar(toolbar, childMenuItem);
                }
            }
        }

        public void ShowToolTips()
        {
            foreach (var item in Items)
            {
                var tsb = item as GarvelinToolStripButton;
                if (tsb != null)
                    tsb.ShowToolTip(true);
            }
        }
    }
}
