using System.Drawing;
using System.Windows.Forms;

namespace Garvelin.Windows.UI.UserControls
{
    /// <summary>
    /// A grid button drawn as an image: the normal image, the hot one under the mouse and the
    /// disabled one on a read-only cell. Each kind of button loads its images and tooltip.
    /// </summary>
    public abstract class DataGridViewImageButtonCell : DataGridViewButtonCell
    {
        protected Image _buttonImageHot;
        protected Image _buttonImageNormal;
        protected Image _buttonImageDisabled;

        private bool _mouseOver;

        protected DataGridViewImageButtonCell()
        {
            LoadImages();
        }

        public abstract void LoadImages();

        protected override void OnMouseEnter(int rowIndex)
        {
            base.OnMouseEnter(rowIndex);
            _mouseOver = true;
            DataGridView?.InvalidateCell(this);
        }

        protected override void OnMouseLeave(int rowIndex)
        {
            base.OnMouseLeave(rowIndex);
            _mouseOver = false;
            DataGridView?.InvalidateCell(this);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            using (var background = new SolidBrush(cellStyle.BackColor))
            {
                graphics.FillRectangle(background, cellBounds);
            }

            PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);

            Image image = ReadOnly ? _buttonImageDisabled : _mouseOver ? _buttonImageHot : _buttonImageNormal;
            if (image != null)
            {
                int size = System.Math.Min(System.Math.Min(cellBounds.Width, cellBounds.Height) - 2, image.Width);
                var imageBounds = new Rectangle(cellBounds.X + (cellBounds.Width - size) / 2, cellBounds.Y + (cellBounds.Height - size) / 2, size, size);
                graphics.DrawImage(image, imageBounds);
            }
        }
    }
}
