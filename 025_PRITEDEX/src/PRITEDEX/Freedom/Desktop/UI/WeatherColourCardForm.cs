using System.Drawing;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// A small floating key to the rain radar's colours, from light rain to hail.
    /// </summary>
    public class WeatherColourCardForm : Form
    {
        private static readonly (Color Colour, string Text)[] Key =
        {
            (Color.FromArgb(0, 120, 255), "Light rain"),
            (Color.FromArgb(0, 200, 80), "Moderate rain"),
            (Color.FromArgb(255, 220, 0), "Heavy rain"),
            (Color.FromArgb(255, 120, 0), "Very heavy rain"),
            (Color.FromArgb(230, 0, 0), "Intense rain"),
            (Color.FromArgb(200, 0, 200), "Hail")
        };

        public WeatherColourCardForm()
        {
            Text = "Weather Colours";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            TopMost = true;
            ClientSize = new Size(160, Key.Length * 22 + 8);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < Key.Length; i++)
            {
                using (var brush = new SolidBrush(Key[i].Colour))
                {
                    e.Graphics.FillRectangle(brush, 8, 6 + i * 22, 18, 16);
                }
                TextRenderer.DrawText(e.Graphics, Key[i].Text, Font, new Point(32, 7 + i * 22), ForeColor);
            }
        }
    }
}
