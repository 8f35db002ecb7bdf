/*
 * Tab page base that ties its toolbar actions to selection. On first load it localizes its caption
 * and adds the actions from ToolStripActions to the main toolbar, hidden. The owning
 * GarvelinTabControl then shows them on activation and hides them on deactivation. Hiding removes
 * the page from its owner and showing reinserts it at TabOrder; the base Visible flag is not used
 * for this.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using PRITEDEX.Freedom.Service;
using Garvelin.Desktop.Controls;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class GarvelinTabPage : TabPage
    {
        private MenuAction[] _menuActions;
        /// <summary>
        /// The control the page was removed from while hidden; null whenever the page is shown.
        /// </summary>
        private GarvelinTabControl _hiddenFrom;
        public GarvelinTabControl Owner { get; set; }
        public bool Loaded { get; private set; }
        /// <summary>
        /// Index the page is reinserted at when shown again.
        /// </summary>
        public int TabOrder { get; set; }
        public Image Icon
        {
            get;
            set;
        }

        public GarvelinTabPage()
            : base()
        {
            BackColor = GarvelinTheme.Control;
            Padding = new Padding(0, 0, 0, 0);
            BorderStyle = BorderStyle.FixedSingle;
        }

        protected virtual MenuAction[] ToolStripActions
        {
            get
            {
                return null;
            }
        }

        public new bool Visible
        {
            get
            {
                return Owner != null && _hiddenFrom == null;
            }
            set
            {
                // Only a change acts, so hiding a page that is already hidden does nothing.
                if (value != Visible)
                {
                    if (Visible)
                    {
                        // Removal clears Owner through OnControlRemoved, so the owner is kept
                        // to re-insert into.
                        _hiddenFrom = Owner;
                        Owner.TabPages.Remove(this);
                    }
                    else
                    {
                        var owner = Owner ?? _hiddenFrom;
                        _hiddenFrom = null;
                        // Insert raises OnControlAdded on the owner, which also sets Owner.
                        owner.TabPages.Insert(TabOrder, this);
                        Owner = owner;
                    }
                }
            }
        }

        internal virtual void OnLoad(EventArgs e)
        {
            if (!DesignMode)
            {
                var f = FindForm();

                // The caption key is the form name and the page name joined by a dot.
                if (f != null)
                    this.Text = VocabularyService.Instance.GetText(string.Format("{0}.{1}", f.Name, Name));

                _menuActions = ToolStripActions;

                // false makes AddButtons insert the actions near the main form's first toolbar
                // item instead of appending them.
                GarvelinMainForm.Instance.AddToolbarItems(_menuActions, false);
                HideMenus();
            }

            // Set even in the designer, so OnActivated and OnDrawItem do not call OnLoad again.
            Loaded = true;
        }

        internal virtual void OnActivated(EventArgs e)
        {
            if (!Loaded)
                OnLoad(e);

            ShowMenus();
        }

        private void ShowMenus()
        {
            if (_menuActions != null)
            {
                foreach (var menu in _menuActions)
                {
                    // Null entries are skipped; AddButtons turns them into separators.
                    if (menu != null)
                        menu.Available = true;
                }
            }
        }

        private void HideMenus()
        {
            if (_menuActions != null)
            {
                foreach (var menu in _menuActions)
                {
                    if (menu != null)
                        menu.Available = false;
                }
            }
        }

        internal virtual void OnDeactivated(EventArgs e)
        {
            HideMenus();
        }
    }
}
