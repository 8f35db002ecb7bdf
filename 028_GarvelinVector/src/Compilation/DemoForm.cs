/*
 * Draws a tree of VectorNode extents for inspection. Each paint outlines every node, coloured and
 * thickened by depth, then draws the leaf extents under the mouse in red. Each mouse move maps the
 * pointer back into root coordinates, collects the leaves that contain it, and puts their count
 * and the largest count seen so far in the title. Nothing is drawn or picked until RootNode is
 * set.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Drawing;
using Garvelin.Vector.Structure;
using RectangleF = PRITEDEX.Freedom.Drawing.RectangleF;

namespace Garvelin.Vector.Compilation
{
    public class DemoForm : Form
    {
        public VectorNode RootNode { get; set; }
        /// <summary>
        /// Largest number of leaves found under the pointer so far; it only grows, and it is shown
        /// after the slash in the title.
        /// </summary>
        private int _maxTiles;

        /// <summary>
        /// One colour per depth, indexed by tier in PaintNodes, so trees may be at most nine levels
        /// deep (tiers 0 to 8).
        /// </summary>
        private Color[] Colours = new[]
        {
            Color.Red,
            Color.LimeGreen,
            Color.Blue,
            Color.Magenta,
            Color.Orange,
            Color.Yellow,
            Color.Salmon,
            Color.ForestGreen,
            Color.DeepPink
        };
        /// <summary>
        /// Leaf extents from the last mouse move; each move replaces the whole list.
        /// </summary>
        private List<RectangleF> _selectedNodes = new List<RectangleF>();

        public DemoForm()
        {
            InitializeComponent();
            DoubleBuffered = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            PaintNodes(e.Graphics, RootNode, 0);
            for (var i = 0; i < _selectedNodes.Count; i++)
            {
                var conversion = Convert(_selectedNodes[i]);
                e.Graphics.DrawRectangle(new Pen(Color.Red, 4), conversion);
            }
        }

        private void PaintNodes(Graphics g, VectorNode node, int tier)
        {
            if (node == null) return;
            var conversion = Convert(node.Extent);
            // Pen width halves per level: 16 at the root, then 8, 4, 2 and 1, and 0 from tier 5
            // on.
            g.DrawRectangle(new Pen(Colours[tier], 16>>tier), conversion);
            if (node.SubNodes != null)
            {
                for (var i = 0; i < node.SubNodes.Length; i++)
                {
                    PaintNodes(g, node.SubNodes[i], tier + 1);
                }
            }
        }
        
        /// <summary>
        /// Each multiplier is world units per pixel, taken against the form size less 16. Example:
        /// a root 1000 units wide on a form 516 pixels wide gives 2, so an extent with Left 200
        /// over a root Left of 0 lands at X 100. Y is measured up from the root's Bottom, so screen
        /// Y grows with world Y.
        /// </summary>
        private Rectangle Convert(RectangleF extent)
        {
            if (RootNode == null) return Rectangle.Empty;
            double widthMultiplier = (RootNode.Extent.Right - RootNode.Extent.Left) / (Width - 16);
            double heightMultiplier = (RootNode.Extent.Top - RootNode.Extent.Bottom) / (Height - 16);
            var convertedExtent = new Rectangle();
            convertedExtent.X = (int)((extent.Left - RootNode.Extent.Left) / widthMultiplier);
            convertedExtent.Y = (int)((extent.Bottom - RootNode.Extent.Bottom) / heightMultiplier);
            convertedExtent.Width = (int)((extent.Right - extent.Left) / widthMultiplier);
            convertedExtent.Height = (int)((extent.Top - extent.Bottom) / heightMultiplier);
            return convertedExtent;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (RootNode == null) return;
            // Inverse of Convert: the pixel offset as a fraction of the form size less 16, times
            // the root's span, plus the root's origin.
            var x = e.X / (Width - 16d) * (RootNode.Extent.Right - RootNode.Extent.Left) + RootNode.Extent.Left;
            var y = e.Y / (Height - 16d) * (RootNode.Extent.Top - RootNode.Extent.Bottom) + RootNode.Extent.Bottom;
            var nodes = new List<RectangleF>();
            GetNodes(nodes, RootNode, x, y);
            _selectedNodes = nodes;
            if (_selectedNodes.Count > _maxTiles) _maxTiles = _selectedNodes.Count;
            Text = string.Format("{0,2}/{1,2}", _selectedNodes.Count, _maxTiles);
            Invalidate();
        }

        /// <summary>
        /// Adds a leaf's extent only when it strictly contains the point, so a point on an edge
        /// matches nothing. A node that misses the point prunes its whole subtree, and a node with
        /// an empty SubNodes array counts as a leaf.
        /// </summary>
        private static void GetNodes(List<RectangleF> list, VectorNode node, double x, double y)
        {
            if (node == null) return;
            if (node.Extent.Left < x && node.Extent.Right > x) if (node.Extent.Top < y && node.Extent.Bottom > y)
            {
                if (node.SubNodes.Length == 0)
                {
                    list.Add(node.Extent);
                    return;
                }
                for (var i = 0; i < node.SubNodes.Length; i++)
                    GetNodes(list, node.SubNodes[i], x, y);
            }
        }


        #region Auto-generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "DemoForm";
        }

        #endregion

    }
}
