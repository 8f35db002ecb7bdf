using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Garvelin.Common;
using System.Drawing;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// An action wrapper class that holds an item name, button multiple menu & toolstrip items ( menu Item and Drop downs, and toolstrip item and dropdowns),coresponding shortcut key and click event.Provides convenience
    /// methods to control multiple menu items and tool strip button states at the same time.
    /// Use to associate an action with a button in the toolbox, a menus and a keyboard shortcut.
    /// </summary>
    public class MenuAction
    {
        /// <summary>
        /// Common flags to set up an menu action. 
        /// </summary>
        public enum Flags
        {
            /// <summary>
            /// No flags are set.
            /// </summary>
            None = 0,

            /// <summary>
            /// Hide this element in the main view menu. 
            /// </summary>
            HideInMenu = 0x1,
            /// <summary>
            /// Hide this element in the main view toolbar. 
            /// </summary>
            HideInToolBar = 0x2,
            /// <summary>
            /// This element is a toggle button and swaps its state between Normal and Selected with each click. 
            /// </summary>
            IsToggleButton = 0x4
        }

        /// <summary>
        /// These flags can be used to set the state of an item. When calling Available modifierflags are ignored.
        /// They have no meaning, though, when used alone.
        /// </summary>
        public enum States
        {
            /// <summary>
            /// The normal, visible state of an action item.
            /// </summary>
            Normal = 0x0,
            /// <summary>
            /// The selected state of the action item, useful in conjunction with the ToggleButton Flag. 
            /// </summary>
            Selected = 0x1,
            /// <summary>
            /// The item not enabled, but still listed in toolbar/menus.
            /// </summary>
            Disabled = 0x2,

            /// <summary>
            /// The item is not shown at all - neither in toolbar nor main menu.
            /// </summary>
            Hidden = 0x3
        }

        /// <summary>
        /// Shortcut dictionary to easyly lookup a menu item for a given set of shortcutkeys.
        /// </summary>
        private static readonly Dictionary<Keys, MenuAction> _shortcutCommands = new Dictionary<Keys, MenuAction>();

        /// <summary>
        /// Dispatches keypresses to the corresponding menu actions. Used by the main view form.
        /// </summary>
        /// <param name="keys">The keyboard keys to analyze.</param>
        /// <returns><b>true</b>, if a corresponding shortcut was found and executed.</returns>
        public static bool HandleKeyPress(Keys keys)
        {
            if (_shortcutCommands.ContainsKey(keys))
            {
                MenuAction action = _shortcutCommands[keys];
                // Disabled and Hidden actions still have shortcut entries, so the state check
                // stops their shortcuts from running. For a Hidden action, Available is already
                // false.
                if (action.Available)
                    if (action.State == States.Normal || action.State == States.Selected)
                    {
                        // The null sender matches a click, so toggle buttons switch state the same
                        // way they do with the mouse.
                        action.ButtonClick(null, EventArgs.Empty);
                        return true;
                    }
            }
            return false;
        }
        
		/// <summary>
		/// The event that is triggered on a button click.Subscibed , startes the panel, tool or overly assosiated with the clicked button.   
		/// </summary>
        public event EventHandler<EventArgs> Click;
        /// <summary>
        /// The event that is triggered before a dropdown containing menu item is shown.  
        /// </summary>
        public event EventHandler<EventArgs> Opening;

        public MenuAction(string name) : this(name, null, Keys.None, Flags.None, null, null) { }

        public MenuAction(string name, EventHandler<EventArgs> buttonClickEvent) : this(name, buttonClickEvent, Keys.None, Flags.None, null, null) { }

        public MenuAction(string name, EventHandler<EventArgs> buttonClickEvent, Keys shortcutKeys) : this(name, buttonClickEvent, shortcutKeys, Flags.None, null, null) { }

        public MenuAction(string name, EventHandler<EventArgs> buttonClickEvent, Keys shortcutKeys, Flags flags) : this(name, buttonClickEvent, shortcutKeys, flags, null, null) { }

        public MenuAction(string name, ToolStripItem customToolbarItem, Flags flags) : this(name, null, Keys.None, flags, null, customToolbarItem) { }

        public MenuAction(string name, EventHandler<EventArgs> buttonClickEvent, Keys shortcutKeys, Flags flags, ToolStripMenuItem menuitem, ToolStripItem toolbarItem)
        {
            _children = new List<MenuAction>();
            Name = name;
            ActionFlags = flags;
            ShortcutKeys = shortcutKeys;
            _menuItem = menuitem;
            _toolbarItem = toolbarItem;

            if (buttonClickEvent != null)
                Click += buttonClickEvent;

            // Only actions that have a shortcut are made available here, because that is how the
            // shortcut gets registered. This also builds both items straight away. Actions without
            // a shortcut are left alone until someone sets Available or State.
            if (shortcutKeys != Keys.None)
                Available = true;
        }

        /// <summary>
		/// Gets keys that when pressed alone or in combination with CTRL/ALT using keyboard executes Menu item click event  
		/// </summary>
        public Keys ShortcutKeys { get; private set; }
        /// <summary>
		/// Gets the name of the action.
		/// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// A little generic data-storage to store per-action context. Could be useful, but don't have to be used at all ;)
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
		/// Determine if the item has flag set to not show menu item   
		/// </summary>
        public bool VisibleInMenu
        {
            get
            {
                return (ActionFlags & Flags.HideInMenu) == 0;
            }
        }

        /// <summary>
		/// Determine if the item has flag set to not show toolstrip item   
		/// </summary>
        public bool VisibleInToolBar
        {
            get
            {
                return (ActionFlags & Flags.HideInToolBar) == 0;
            }
        }

        /// <summary>
		/// Determine if the item has flag set to being toggleable between On and off state   
		/// </summary>
        public bool IsToggleButton
        {
            get
            {
                return (ActionFlags & Flags.IsToggleButton) != 0;
            }
        }

        /// <summary>
		/// Gets or sets toolstrip item and/or menu item visibility  
		/// </summary>
        public bool Available
        {
            get
            {
                // Reading this getter creates both items if they do not exist yet, so asking
                // whether an action is available also builds its menu item and toolbar item.
                return ToolbarItem.Available || MenuItem.Available;
            }
            set
            {
                // Once the state is Hidden, setting Available to true has no effect; only
                // assigning a different State brings the items back.
                if (_state == States.Hidden)
                    value = false;

                // if visiblity is valid and flag is set for menu then sets menu item visible property
                MenuItem.Available = value && VisibleInMenu;
                // if visiblity is valid and flag is set for toolbar then sets toolstrip item visible property
                // (Visible, which is Available on Windows: Mono lays the toolbar out again, and hides a
                // hosted control such as a combo box, only for Visible)
                ToolbarItem.Visible = value && VisibleInToolBar;

                if (ShortcutKeys != Keys.None)
                {
                    if (value)
                    {
                        // If two available actions use the same keys, the action that was made
                        // available last gets the key presses.
                        _shortcutCommands[ShortcutKeys] = this;
                        MenuItem.ShortcutKeys = ShortcutKeys;
                    }
                    else
                    {
                        // The map holds one action per key combination. The entry is removed only
                        // when it still points to an action with this name, so turning off an
                        // action whose key was later taken by another action does not remove that
                        // other action's shortcut.
                        if (_shortcutCommands.ContainsKey(ShortcutKeys) && _shortcutCommands[ShortcutKeys].Name == Name)
                        {
                            _shortcutCommands.Remove(ShortcutKeys);
                        }
                        MenuItem.ShortcutKeys = Keys.None;
                    }
                }
            }
        }

        /// <summary>
		/// Gets menu title from vocabulary  
		/// </summary>
        public string Text
        {
            get
            {
                string key = string.Format("MenuAction.{0}", Name);
                string value = PRITEDEX.Freedom.Service.VocabularyService.Instance.GetText(key);
                // If the vocabulary has no entry for "MenuAction.<Name>", the key comes back
                // unchanged, and the raw action name is shown instead.
                return (value == key) ? Name : value;
            }
        }

        /// <summary>
        /// Gets or sets the state of the retained button, if any.    
		///<remarks>   for push buttons it is something like checked or not-checked buttons. In
		///addition, the button can be completetly hidden or disabled.</remarks>    
		/// </summary>
        public States State
        {
            get
            {
                return _state;
            }
            set
            {
                // Every state except Disabled enables both items, so going from Disabled to Hidden
                // also turns enabled back on.
                MenuItem.Enabled = (value == States.Disabled) ? false : true;
                ToolbarItem.Enabled = (value == States.Disabled) ? false : true;

                // When the state is not Hidden, availability comes from the flags alone. The
                // shortcut registration in Available is not touched here.
                MenuItem.Available = value == States.Hidden ? false : VisibleInMenu;
                ToolbarItem.Available = value == States.Hidden ? false : VisibleInToolBar;

                // A toggle action's toolbar item is either a GarvelinToolStripButton or a menu
                // item built without an icon. Both are checked here so they show the same state as
                // the menu entry.
                if (IsToggleButton)
                {
                    ToolStripButton button = ToolbarItem as ToolStripButton;
                    if (button != null)
                        button.Checked = value == States.Selected;
                    else
                    {
                        ToolStripMenuItem menuButton = ToolbarItem as ToolStripMenuItem;
                        if (menuButton != null)
                            menuButton.Checked = value == States.Selected;
                    }

                    // Disabled and Hidden keep the current check mark, so a selected toggle that
                    // gets disabled still shows as checked.
                    if (value == States.Selected)
                    {
                        MenuItem.Checked = true;
                    }
                    else if (value == States.Normal)
                    {
                        MenuItem.Checked = false;
                    }

                }

                _state = value;
            }
        }

        private States _state = States.Normal;

		/// <summary>
		/// Gets or sets the flags of the action.
		/// </summary>
        private Flags ActionFlags { get; set; }
        private ToolStripMenuItem _menuItem;
        private ToolStripItem _toolbarItem;
        
		/// <summary>
		/// Gets the menu item of the action, generating it on first access.
		/// </summary>
        public ToolStripMenuItem MenuItem
        {
            get
            {
                if (_menuItem == null)
                {
                    _menuItem = GenerateMenuItem();
                    // The shortcut is copied onto the item when it is created. After that,
                    // Available keeps it up to date.
                    _menuItem.ShortcutKeys = ShortcutKeys;
                }
                return _menuItem;
            }
        }

		/// <summary>
		/// Creates a menu item, using an image from the image directory as its icon if present. 
		/// </summary>
        private ToolStripMenuItem GenerateMenuItem()
        {
            Image image = null;
            // The icon is found by the action name, for example "Images/Icons/Zoom.png" for an
            // action called "Zoom". The path is relative to the current directory when it is first
            // used, not to where the application is installed.
            string imageFilepath = Path.Combine(IconDir, this.Name) + ".png";
            if (File.Exists(imageFilepath))
            {
                image = Image.FromFile(imageFilepath);
            }

            // Tag points back to the action, so handlers can find the action from the item.
            ToolStripMenuItem item = new ToolStripMenuItem(this.Text, image, new EventHandler(this.ButtonClick), string.Format("_mnu{0}", this.Name))
            {
                Tag = this,
                Visible = this.VisibleInMenu
            };
            item.DropDownOpening += new EventHandler(item_DropDownOpening);
            return item;
        }

		/// <summary>
		/// Raises the Opening event when the drop down of the menu item opens.
		/// </summary>
        void item_DropDownOpening(object sender, EventArgs e)
        {
            if (Opening != null)
                this.Opening(this, e);
        }

		/// <summary>
		/// Gets a generated toolstrip button item for a menu item . 
		/// <value>Generated from the menu item value by  setting its
		/// properties(text,image and shortcutkey)to menu item equivalent toolstrip button item. </value>
		/// </summary>
        public ToolStripItem ToolbarItem
        {
            get
            {
                if (_toolbarItem == null)
                {
                    Image image = null;
                    string imageFilepath = Path.Combine(IconDir, this.Name) + ".png";
                    if (File.Exists(imageFilepath))
                    {
                        image = Image.FromFile(imageFilepath);
                    }

                    // An icon decides the toolbar form: with an icon, the action gets a button
                    // with no text and a tooltip; without one, it gets a second menu item that
                    // shows the text and can hold a drop-down.
                    if (image != null)
                    {
                        // This menu item is replaced right away by the button below.
                        _toolbarItem = new ToolStripMenuItem();
                        string tooltipStr;

                        // Sets Toolbar item shortcutkey property and retains the text value
                        tooltipStr = ShortcutKeys == Keys.None ? Text : string.Format("{0} ({1})", Text, GetShortcutString(this.ShortcutKeys));

                        _toolbarItem = new GarvelinToolStripButton(new EventHandler(this.ButtonClick))
                        {
                            Text = string.Empty,
                            Image = image,
                            Name = string.Format("_mnu{0}Toolbar", this.Name),
                            Tag = this,
                            Visible = image != null,
                            ToolTipText = tooltipStr
                        };

                        // This branch only runs when an image exists, so the text always stays
                        // empty on icon buttons.
                        if (image == null)
                            _toolbarItem.Text = Text;
                    }
                    else
                        _toolbarItem = GenerateMenuItem();
                }
                return _toolbarItem;
            }
        }

        /// <summary>
		/// Gets the menu item children if any   
		/// </summary>
        public IList<MenuAction> Children
        {
            get
            {
                return _children;
            }
        }

        #region clicks

        /// <summary>
        /// Toggles state between Normal and Selected when it's a toggle button.
        /// Fires the registered click handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The state changes before Click is raised, so handlers see the new toggle state.
                if (this.IsToggleButton)
                {
                    if (State == States.Normal)
                        State = States.Selected;
                    else
                        if (State == States.Selected)
                            State = States.Normal;
                }

                if (Click != null)
                    Click(this, e);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Failed to process main form event.", ex, this);
            }
        }

        #endregion

        #region menu items() in a menu action item

        #region InsertBefore: Inserts a menu item into an action in the map menu
        
        /// <summary>
        /// Inserts the given menu action in map menu-bar 
        /// before currently existing menu item.
        /// </summary>
		/// <param name="itemToInsert">The menu item to be inserted</param>
        /// <param name="existingItem">The existing item. If not found, simply appends the given item.</param>
        public void InsertBefore(MenuAction itemToInsert, MenuAction existingItem)
        {
            // A null existingItem throws here. A null itemToInsert puts a separator in that
            // position instead.
            int index = MenuItem.DropDownItems.IndexOf(existingItem.MenuItem);
            // If the existing item is not found, this falls through to AppendSubAction, which also
            // updates a drop-down toolbar item. An insert that does find the item only changes the
            // menu.
            if (index == -1)
                AppendSubAction(itemToInsert);
            else if (itemToInsert != null)
            {
                MenuItem.DropDownItems.Insert(index, itemToInsert.MenuItem);
                _children.Add(itemToInsert);
            }
            else
            {
                MenuItem.DropDownItems.Insert(index, new ToolStripSeparator());
            }

        }
        #endregion

        #region  AppendSubActions: add menu item and toolstrip dropdown menu items to menu action and the menu action to the toolstrip
		/// <summary>
        /// Appends the given menu action to current menu action item in both toolbar (just as dropdowns ) and 
		///to the toolstrip item.
        /// </summary>
        /// <param name="subItem">The sub item.</param>
        public void AppendSubAction(MenuAction subItem)
        {
            // A null sub-action stands for a separator in both the menu and the toolbar drop-down.
            if (subItem == null)
            {
                MenuItem.DropDownItems.Add(new ToolStripSeparator());
            }
            else
            {
                MenuItem.DropDownItems.Add(subItem.MenuItem);
                _children.Add(subItem);
            }

            // Only toolbar items built as menu items (those without an icon) can hold drop-downs.
            // Icon buttons get no sub-items.
            ToolStripMenuItem menuButton = ToolbarItem as ToolStripMenuItem;
            if (menuButton != null)
            {
                if (subItem == null)
                    menuButton.DropDownItems.Add(new ToolStripSeparator());
                else menuButton.DropDownItems.Add(subItem.ToolbarItem);
            }
		}

		/// <summary>
		/// Appends the specified sub items to the menu collection and also toolstrip if the sub items
		/// and toolstrip are present.   
		///</summary>
		/// <param name="subItems">
		///The<code>subItems</code>parameter is an IEnumerable colletion of menuactions to be added.
		///</param>
        public void AppendSubActions([NotNull] IEnumerable<MenuAction> subItems)
        {
            // The sequence is gone through twice, once for the menu and once for the toolbar, so
            // it has to give the same items both times.
            foreach (MenuAction action in subItems)
            {
                if (action == null)
                    MenuItem.DropDownItems.Add(new ToolStripSeparator());
                else
                {
                    MenuItem.DropDownItems.Add(action.MenuItem);
                    _children.Add(action);
                }
            }

            ToolStripMenuItem menuButton = ToolbarItem as ToolStripMenuItem;
            if (menuButton != null)
            {
                // The ToolbarItem of each sub-action is used here, so a sub-action that has an
                // icon shows up in the drop-down as an icon button.
                foreach (MenuAction action in subItems)
                {
                    if (action == null)
                        menuButton.DropDownItems.Add(new ToolStripSeparator());
                    else menuButton.DropDownItems.Add(action.ToolbarItem);
                }
            }
        }
        #endregion

        #endregion
        #region private
        private readonly IList<MenuAction> _children;

        #region icon

        private static string IconDir
        {
            get
            {
                return Path.Combine(Directory.GetCurrentDirectory(), "Images/Icons");
            }
        }

        /// <summary>
        /// Converts the keys used for shortcut to a valid string, so it can be
        /// used arbitrarily within button's tooltip.
        /// </summary>
        /// <param name="shortcutKeys">The shortcut keys.</param>
        /// <returns></returns>
        private string GetShortcutString(Keys shortcutKeys)
        {
            string result = string.Empty;
            // Each modifier is checked and taken off in this order so the text always reads Ctrl,
            // then Shift, then Alt. Whatever is left is the key name from Keys.ToString().
            if ((shortcutKeys & Keys.Control) != 0)
            {
                result += "Ctrl+";
                shortcutKeys -= Keys.Control;
            }
            if ((shortcutKeys & Keys.Shift) != 0)
            {
                result += "Shift+";
                shortcutKeys -= Keys.Shift;
            }

            if ((shortcutKeys & Keys.Alt) != 0)
            {
                result += "Alt+";
                shortcutKeys -= Keys.Alt;
            }

            result += shortcutKeys.ToString();
            return result;
        }

        #endregion

        #endregion

    }
}
