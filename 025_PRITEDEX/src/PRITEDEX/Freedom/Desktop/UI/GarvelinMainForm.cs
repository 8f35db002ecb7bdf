using System;
using System.Drawing;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// The program's main window. Its Name is the vocabulary prefix of the texts it shows.
    /// </summary>
    public class GarvelinMainForm : Form
    {
        private readonly MenuStrip _menuStrip;
        private readonly GarvelinToolStrip _toolStrip;

        public GarvelinMainForm()
        {
            Instance = this;

            Name = "GarvelinMainForm";
            Text = "Garvelin";
            ClientSize = new Size(1280, 800);
            StartPosition = FormStartPosition.CenterScreen;

            MenuItems = new MainMenuItems((sender, e) => Close());

            _menuStrip = new MenuStrip { Name = "_menuStrip", Dock = DockStyle.Top };
            foreach (var menu in MenuItems.TopMenus)
                _menuStrip.Items.Add(menu.MenuItem);

            // The toolbar's fixed part starts after a separator; the tabs' buttons go before it.
            _toolStrip = new GarvelinToolStrip { Name = "_toolStrip", Dock = DockStyle.Top };
            _toolStrip.Items.Add(new ToolStripSeparator());
            _toolStrip.Items.Add(MenuItems.Exit.ToolbarItem);
            FirstToolbarItem = MenuItems.Exit;

            Controls.Add(_toolStrip);
            Controls.Add(_menuStrip);
            MainMenuStrip = _menuStrip;
        }

        /// <summary>
        /// The main window once it is created.
        /// </summary>
        public static GarvelinMainForm Instance { get; private set; }

        /// <summary>
        /// The menus that tabs and the map add their actions to.
        /// </summary>
        public MainMenuItems MenuItems { get; private set; }

        /// <summary>
        /// The first of the toolbar's fixed buttons; tabs' buttons go before it.
        /// </summary>
        public MenuAction FirstToolbarItem { get; private set; }

        /// <summary>
        /// Puts actions on the toolbar: on the left, before the fixed buttons, or at the right end.
        /// </summary>
        public void AddToolbarItems(MenuAction[] actions, bool alignRight)
        {
            _toolStrip.AddButtons(actions, alignRight);
        }

        /// <summary>
        /// Redraws the map with what has changed (the active route, the selected aircraft); the
        /// map page comes with the map screen.
        /// </summary>
        public void ReloadMap()
        {
            Refresh();
        }

        /// <summary>
        /// A shortcut key of an available action runs that action.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (MenuAction.HandleKeyPress(keyData))
                return true;

            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
