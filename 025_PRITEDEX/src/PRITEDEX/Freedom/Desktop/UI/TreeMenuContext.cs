/*
 * Adapts a TreeView to IMenuContext, so menu builders produce tree nodes instead of menu items.
 * Each Add call appends a node to the collection this context wraps. It returns a new context over
 * that node's children, so nested calls build a subtree. Click and toggle callbacks are attached
 * to TreeView-wide events and filtered by node identity. Icons share the TreeView's ImageList,
 * keyed by the image's hash code string.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PRITEDEX.Freedom.Service;
using Garvelin.Components.Common;
using Garvelin.Vector.Domain;

namespace PRITEDEX.Freedom.Desktop.UI
{
    internal class TreeMenuContext : IMenuContext
    {
        private readonly TreeView _treeView;
        private readonly TreeNodeCollection _parentNode;

        public TreeMenuContext(TreeView treeView, TreeNodeCollection parentNode)
        {
            _treeView = treeView;
            _parentNode = parentNode;
        }

        /// <summary>
        /// Tree contexts carry no location and return the default value.
        /// </summary>
        public Location Location => default(Location);
        /// <summary>
        /// Plain item: its callback runs when this node becomes the selected node; the icon goes
        /// into the TreeView's existing ImageList.
        /// </summary>
        public IMenuContext AddSubMenuItem<T>(String text, T wrappedEntity, ItemClickedDelegate<T> onClicked, System.Drawing.Image icon)
        {
            TreeNode item = new TreeNode(VocabularyService.Instance.GetText(text));
            if (onClicked != null)
            {
                _treeView.AfterSelect += (obj, args) =>
                {
                    if (args.Node.Equals(item))
                    {
                        onClicked(wrappedEntity);
                    };
                };
            }
            if (icon != null)
            {
                ImageList.ImageCollection imgs = _treeView.ImageList.Images;
                // Images with equal hash codes share one ImageList entry, and the node points at
                // that entry's index.
                var iconHash = icon.GetHashCode().ToString();
                if (!imgs.ContainsKey(iconHash))
                {
                    imgs.Add(iconHash, icon);
                }
                // get the index of the image we just added.
                item.ImageIndex = imgs.IndexOfKey(iconHash);
            }
            // the parent node is my parent's node child collection.
            _parentNode.Add(item);
            return new TreeMenuContext(_treeView, item.Nodes);
        } 

        /// <summary>
        /// Toggle item: Name keeps the untranslated text and Tag the wrapped entity, which
        /// SideBarFiltersControl reads when the box is ticked.
        /// </summary>
        public IMenuContext AddSubMenuToggleItem<T>(string text, T wrappedEntity, ItemClickedDelegate<T, bool> onClicked, bool initialState, System.Drawing.Image icon)
        {
            TreeNode node = new TreeNode(VocabularyService.Instance.GetText(text))
            {
                Checked = initialState,
                Name = text,
                Tag = wrappedEntity
            };
            if (onClicked != null)
            {
                _treeView.AfterCheck += (obj, args) =>
                {
                    if (args.Node.Equals(node))
                    {
                        // After the callback, ticking a child also ticks its parent; that
                        // programmatic change raises AfterCheck again with TreeViewAction.Unknown.
                        onClicked(wrappedEntity, node.Checked);

                        var parent = node.Parent;
                        if (parent != null)
                        {
                            parent.Checked = true;
                        }
                    }
                };
            }
            if (icon != null)
            {
                // Creates an ImageList on demand so a toggle icon can be stored on a TreeView that
                // has none.
                if (_treeView.ImageList == null)
                {
                    _treeView.ImageList = new ImageList();
                }
                ImageList.ImageCollection imgs = _treeView.ImageList.Images;
                var iconHash = icon.GetHashCode().ToString();
                if (!imgs.ContainsKey(iconHash))
                {
                    imgs.Add(iconHash, icon);
                }
                node.ImageIndex = imgs.IndexOfKey(iconHash);
                node.SelectedImageIndex = node.ImageIndex;
            }
            // the parent node is my parent's node child collection.
            _parentNode.Add(node);
            return new TreeMenuContext(_treeView, node.Nodes);
        }
    }
}
