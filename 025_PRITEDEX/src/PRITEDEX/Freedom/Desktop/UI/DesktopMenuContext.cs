/*
 * Adapts IMenuContext to a WinForms tool-strip item collection, so shared code can build context
 * menus without touching controls. Each add call inserts an item whose text comes from the
 * vocabulary service and returns a new context over that item's drop-down, which lets callers nest
 * sub-menus. Every nested context receives the same Location.
 */
using Garvelin.Vector.Domain;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
	class DesktopMenuContext : IMenuContext
	{
		//Implementation of IMenuContext in Desktop application
		readonly ToolStripItemCollection _contextMenu;
        readonly Garvelin.Components.Common.Location _location;
		
		public DesktopMenuContext(ToolStripItemCollection contextMenu, Garvelin.Components.Common.Location location)
		{
			_contextMenu = contextMenu;
            _location = location;
		}

        public Garvelin.Components.Common.Location Location { get { return _location; } }

		public IMenuContext AddSubMenuItem<T>(string text, T item, ItemClickedDelegate<T> onClicked, System.Drawing.Image icon)
		{
			var subitem = new ToolStripMenuItem(PRITEDEX.Freedom.Service.VocabularyService.Instance.GetText(text));

			if (onClicked != null)
			{
				subitem.Click += delegate
				{
					onClicked(item);
				};
			}

			//Insert the item into the parent menu (Ensures top-most position in the rendered menu)
			_contextMenu.Insert(0, subitem);

			if (icon != null)
				subitem.Image = icon;
			
			// The returned context adds to this item's drop-down, not to the menu this context was
			// built on.
			return new DesktopMenuContext(subitem.DropDownItems, Location);
        }

		public IMenuContext AddSubMenuToggleItem<T>(string text, T wrappedEntity, ItemClickedDelegate<T, bool> onClicked, bool initialState, System.Drawing.Image icon)
		{
			var subitem = new ToolStripMenuItem(PRITEDEX.Freedom.Service.VocabularyService.Instance.GetText(text));
			
			// CheckOnClick flips the state on each click and CheckedChanged then reports the new
			// value. The initial state is set before the handler is attached, so it raises no
			// callback.
			subitem.CheckOnClick = true;
			subitem.Checked = initialState;

			if (onClicked != null)
			{
				subitem.CheckedChanged += delegate
				{
					onClicked(wrappedEntity, subitem.Checked);
				};
			}

			if (icon != null)
				subitem.Image = icon;

			_contextMenu.Insert(0, subitem);

			return new DesktopMenuContext(subitem.DropDownItems, Location);
        }
	}
}
