using System;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// The main window's menus. The tabs and the map add their actions to them: the File menu's
    /// entries go before Exit, the Tools menu's before ThunderCloudAccount.
    /// </summary>
    public class MainMenuItems
    {
        public readonly MenuAction File;
        public readonly MenuAction Route;
        public readonly MenuAction View;
        public readonly MenuAction Tools;
        public readonly MenuAction Checklists;
        public readonly MenuAction MissionLog;
        public readonly MenuAction Orbat;
        public readonly MenuAction Settings;
        public readonly MenuAction ThunderCloudAccount;
        public readonly MenuAction Exit;

        public MainMenuItems(EventHandler<EventArgs> exitClick)
        {
            // The top menus stay off the toolbar: their drop-downs are in the menu bar.
            File = new MenuAction("File", null, Keys.None, MenuAction.Flags.HideInToolBar);
            Route = new MenuAction("Route", null, Keys.None, MenuAction.Flags.HideInToolBar);
            View = new MenuAction("View", null, Keys.None, MenuAction.Flags.HideInToolBar);
            Tools = new MenuAction("Tools", null, Keys.None, MenuAction.Flags.HideInToolBar);
            Checklists = new MenuAction("Checklists", null, Keys.None, MenuAction.Flags.HideInToolBar);
            MissionLog = new MenuAction("MissionLog", null, Keys.None, MenuAction.Flags.HideInToolBar);
            Orbat = new MenuAction("Orbat", null, Keys.None, MenuAction.Flags.HideInToolBar);

            // The program's settings dialog (desktop, display, units, sidebar), saved as it closes.
            Settings = new MenuAction("Settings", (sender, e) =>
            {
                using (var form = new SettingsForm())
                    form.ShowDialog();
            }, Keys.None, MenuAction.Flags.HideInToolBar);
            Tools.AppendSubAction(Settings);

            ThunderCloudAccount = new MenuAction("ThunderCloudAccount", null, Keys.None, MenuAction.Flags.HideInToolBar);
            Tools.AppendSubAction(ThunderCloudAccount);
            // Hidden until the ThunderCloud account screen is joined to it; it marks where the
            // Tools entries go.
            ThunderCloudAccount.State = MenuAction.States.Hidden;

            Exit = new MenuAction("Exit", exitClick);
            File.AppendSubAction(Exit);
        }

        /// <summary>
        /// The top menus, in the order of the menu bar.
        /// </summary>
        public MenuAction[] TopMenus
        {
            get { return new[] { File, Route, View, Tools, Checklists, MissionLog, Orbat }; }
        }
    }
}
