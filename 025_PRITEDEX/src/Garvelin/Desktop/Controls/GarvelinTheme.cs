using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// The colours, fonts and gradient brushes the program's windows are painted with.
    /// </summary>
    public static class GarvelinTheme
    {
        #region Colours

        public static readonly Color Control = Color.FromArgb(236, 239, 244);

        public static readonly Color ActiveItemGradient1 = Color.FromArgb(255, 255, 255);
        public static readonly Color ActiveItemGradient2 = Color.FromArgb(205, 216, 232);

        public static readonly Color InactiveItemGradient1 = Color.FromArgb(190, 200, 215);
        public static readonly Color InactiveItemGradient2 = Color.FromArgb(160, 174, 196);

        public static readonly Color ActiveTabText = Color.FromArgb(20, 40, 80);
        public static readonly Color InactiveTabText = Color.FromArgb(60, 70, 90);

        public static readonly Color ToolbarGradient1 = Color.FromArgb(225, 231, 240);
        public static readonly Color ToolbarGradient2 = Color.FromArgb(185, 197, 215);

        public static readonly Color SplashTextColour = Color.White;

        #endregion

        #region Fonts

        public static readonly Font TabFont = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point);

        #endregion

        #region Brushes

        /// <summary>
        /// The back of the selected tab: active gradient, top to bottom.
        /// </summary>
        public static Brush GetActiveTabBackBrush(Size size)
        {
            return GetVerticalBrush(size, ActiveItemGradient1, ActiveItemGradient2);
        }

        /// <summary>
        /// The back of the other tabs: inactive gradient, top to bottom.
        /// </summary>
        public static Brush GetInactiveTabBackBrush(Size size)
        {
            return GetVerticalBrush(size, InactiveItemGradient1, InactiveItemGradient2);
        }

        public static Brush GetToolbarBrush(Size size)
        {
            return GetVerticalBrush(size, ToolbarGradient1, ToolbarGradient2);
        }

        /// <summary>
        /// The margin beside menu item images: inactive gradient, left to right.
        /// </summary>
        public static Brush GetImageMarginBrush(Size size)
        {
            return new LinearGradientBrush(new Rectangle(Point.Empty, NonEmpty(size)), InactiveItemGradient1, InactiveItemGradient2, LinearGradientMode.Horizontal);
        }

        public static Brush GetControlBackGroundBrush(Size size)
        {
            return GetVerticalBrush(size, Control, ToolbarGradient1);
        }

        private static Brush GetVerticalBrush(Size size, Color top, Color bottom)
        {
            return new LinearGradientBrush(new Rectangle(Point.Empty, NonEmpty(size)), top, bottom, LinearGradientMode.Vertical);
        }

        /// <summary>
        /// A gradient needs a rectangle of at least one pixel each way.
        /// </summary>
        private static Size NonEmpty(Size size)
        {
            return new Size(Math.Max(1, size.Width), Math.Max(1, size.Height));
        }

        #endregion
    }
}
