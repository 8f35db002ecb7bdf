/*
 * Draws a compass from a background image and a pointer image rotated to a stored bearing. When
 * Editable is set, releasing the mouse over it sets that bearing, repaints and raises
 * WindDirectionWasChanged. Setting WindDirection from code only stores the value and does not
 * repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using Garvelin.Components.Common;
using Garvelin.Windows.UI.UserControls;

namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
	public class Compass : Control
	{
		private Bearing _direction = default(Bearing);
		private readonly Image _background;
		private readonly Image _pointer;

		public event EventHandler WindDirectionWasChanged;

		public Compass()
		{
			_background = UserControlResources.Compass_Background;
			_pointer = UserControlResources.Compass_Pointer;

			// User painting with double buffering and all painting in WM_PAINT draws the
			// background and the rotated pointer in one pass.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
		}

		[Category("Compass"), Description("Gets or sets whether the compass direction can be set by clicking on it"),DefaultValue(false)]
		public bool Editable { get; set; }

		public Bearing WindDirection
		{
			get
			{
				return _direction;
			}
			set
			{
				_direction = value;
			}
		}

		private static double RadiansToDegrees(double radians)
		{
			return (180 / Math.PI) * radians;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			e.Graphics.DrawImage(_background, e.ClipRectangle);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			var transformX = (Width / 2) - (_pointer.Width / 2);
			var transformY = (Height / 2) - (_pointer.Height / 2);
			var matrix = new Matrix();
			// Rotates about the control's centre by 180 plus the bearing, so a bearing of 90 turns
			// the pointer image by 270 degrees.
			matrix.RotateAt(180 + _direction.Degrees, new PointF(Width / 2f, Height / 2f));
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.Transform = matrix;
			e.Graphics.DrawImage(_pointer,transformX,transformY,_pointer.Width,_pointer.Height);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(Editable)
			{
				var centerX = Width/2;
				var centerY = Height/2;
				var x = Math.Abs(e.X - centerX);
				var y = Math.Abs(-1 * (e.Y - centerY));
				var c = Math.Sqrt((x * x) + (y * y));
				// x and y are absolute offsets from the centre, so asin(y/c) gives the angle above
				// or below the horizontal, from 0 to 90; e.g. 10 right and 10 above gives c≈14.14
				// and 45.
				var angle = (int)Math.Round(RadiansToDegrees(Math.Asin(y / c)));

				// Screen Y grows downward, so e.Y <= centerY is the upper half; bearings run
				// clockwise from the top, e.g. upper-right at 45 becomes 90-45=45, and a point
				// straight left becomes 270.
				if(e.X >= centerX && e.Y <= centerY)
				{
					WindDirection = new Bearing((float)90 - angle);
				}
				else if(e.X >= centerX && e.Y > centerY)
				{
					WindDirection = new Bearing((float)90 + angle);
				}
				else if(e.X < centerX && e.Y > centerY)
				{
					WindDirection = new Bearing((float)270 - angle);
				}
				else
				{
					WindDirection = new Bearing((float)270 + angle);
				}

				// Repaints synchronously so the new pointer is already drawn when handlers run.
				this.Refresh();

				if(WindDirectionWasChanged != null)
				{
					WindDirectionWasChanged(this, EventArgs.Empty);
				}
			}
		}
	}
}
