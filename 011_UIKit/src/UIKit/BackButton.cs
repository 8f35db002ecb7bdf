/*
 * A WinForms control subclass that takes over its own painting through an OnPaint override.
 */
using System.Windows.Forms;

namespace UIKit
{
    internal class BackButton
        : Control
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            var graphics = e.Graphics;
        }
    }
}
