using System.Drawing;
using Garvelin.Components.Common;

namespace Garvelin.Vector.Domain
{
    public delegate void ItemClickedDelegate<T>(T clickedEntity);

    public delegate TV ItemClickedDelegate<T, TV>(T clickedEntity, TV state);

    /// <summary>
    /// This interface is used to pass menu construction context information to vector format scene
    /// managers. Each scene manager will use this interface to add items to managed layers.
    /// </summary>
    public interface IMenuContext
    {
        /// <summary>
        /// The map location the menu was opened for.
        /// </summary>
        Location Location { get; }

        /// <summary>
        /// Returns an IMenuContext, so nested submenus can be built by chaining calls. onClicked
        /// may be null, giving an item with no click handler.
        /// </summary>
        IMenuContext AddSubMenuItem<T>(string text, T wrappedEntity, [CanBeNull] ItemClickedDelegate<T> onClicked, Image icon);

        /// <summary>
        /// The handler receives the entity and a bool state and returns a bool.
        /// </summary>
        IMenuContext AddSubMenuToggleItem<T>(string text, T wrappedEntity, [CanBeNull] ItemClickedDelegate<T, bool> onClicked, bool initialState, Image icon);
    }
}
