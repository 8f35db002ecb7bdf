using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Presentation;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// The program's main window: the menus, the toolbar and the pages (welcome, the map, the
    /// route planner and weight and balance of the map's route). Its Name is the vocabulary prefix
    /// of the texts it shows.
    /// </summary>
    public class GarvelinMainForm : Form, IMainFormView
    {
        private const string Title = "Garvelin";

        private readonly MenuStrip _menuStrip;
        private readonly GarvelinToolStrip _toolStrip;
        private readonly GarvelinTabControl _tabControl;

        public GarvelinMainForm()
        {
            Instance = this;

            Name = "GarvelinMainForm";
            Text = Title;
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

            // The pages take their captions from this form and put their buttons on its toolbar
            // when they load, so the tab control is on the form before they are added; it fills
            // what the menu and the toolbar leave.
            _tabControl = new GarvelinTabControl { Name = "_tabControl", Dock = DockStyle.Fill };
            Controls.Add(_tabControl);
            _tabControl.BringToFront();

            MapTab = new MapTab();
            _tabControl.TabPages.Add(new WelcomeTab());
            _tabControl.TabPages.Add(MapTab);
            _tabControl.TabPages.Add(new RoutePlannerTab(MapTab));
            _tabControl.TabPages.Add(new WeightAndBalanceTab());
            _tabControl.SelectedTab = MapTab;

            ToastProvider = new ToastProvider();
            UpdateUserInfo();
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
        /// The map page; the route planner plans its route.
        /// </summary>
        public MapTab MapTab { get; private set; }

        /// <summary>
        /// Shows the notifications' short messages in the map's notification list; handed to the
        /// notification manager when the user signs in.
        /// </summary>
        public IToastProvider ToastProvider { get; private set; }

        /// <summary>
        /// Puts actions on the toolbar: on the left, before the fixed buttons, or at the right end.
        /// </summary>
        public void AddToolbarItems(MenuAction[] actions, bool alignRight)
        {
            _toolStrip.AddButtons(actions, alignRight);
        }

        /// <summary>
        /// Redraws the map with what has changed (the active route, the selected aircraft).
        /// </summary>
        public void ReloadMap()
        {
            MapTab.ReloadMap();
        }

        /// <summary>
        /// Shows the pilot (the name the registration keeps) in the title bar.
        /// </summary>
        public void UpdateUserInfo()
        {
            var settings = ApplicationSettings.Current;
            var pilot = string.Join(" ", new[] { settings.FirstName, settings.LastName }.Where(n => !string.IsNullOrWhiteSpace(n)));
            Text = pilot.Length == 0 ? Title : Title + " - " + pilot;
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
