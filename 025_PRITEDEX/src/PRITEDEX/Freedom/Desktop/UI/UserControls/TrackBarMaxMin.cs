using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PRITEDEX.Freedom.Settings;
using PRITEDEX.Freedom.Service;
using Garvelin.Windows.UI.UserControls;

namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
	public class TrackBarMaxMin : UserControl
	{
		int _lowerVal = 0;

		private int v1PixelPosition;
		private int v2PixelPosition;

		private int minVal = 0;
		private int maxVal = 1000;
		private int _upperVal = 1000;

		private System.Drawing.Rectangle v1bounds;

		private ToolTip toolTip1;

		private System.Drawing.Rectangle v2bounds;

		System.Drawing.Rectangle arrow1Bounds;
		System.Drawing.Rectangle arrow2Bounds;

		private VocabularyService Vocabulary;

		private UnitSettings _unitSettings = null;

		/// <summary>
		/// So we know dragging started from the first range bar (the first bar = lower)
		/// </summary>
		private bool dragv1 = false;
		private bool dragv2 = false;

		public event EventHandler LowerRangeChanged;
		public event EventHandler UpperRangeChanged;

		/// <summary>
		/// Constructor for TrackBarMinMax
		/// </summary>
		public TrackBarMaxMin()
		{
			this.Cursor = Cursors.SizeNS;

			this.Name = "TrackBarMaxMin";
			toolTip1 = new ToolTip();
			Vocabulary = VocabularyService.Instance;
			this.DoubleBuffered = true;
			_unitSettings = UnitSettings.Current;
		}



		#region Getters and Setters
		//upper limit of the scale
		public int MaxValue
		{
			get
			{
				return maxVal;
			}

			set
			{
				maxVal = value;
			}
		}
		//lower limit of the scale
		public int MinValue
		{
			get
			{
				return minVal;
			}

			set
			{
				minVal = value;
			}
		}
		//lower value of the selected range
		public int LowerRange
		{
			get
			{
				return this._lowerVal;
			}

			set
			{
				//never less than the lower limit of the scale
				if (value < minVal)
				{
					this._lowerVal = minVal;
				}
				//if attempt to make min higher than the current max, stick with max.
				else if (value > UpperRange)
				{
					this._lowerVal = UpperRange;
				}
				else
				{
					this._lowerVal = value;
				}
				this.Invalidate();
			}
		}
		//upper value of the selected range
		public int UpperRange
		{
			get
			{
				return this._upperVal;
			}

			set
			{
				// Setting the same value returns early and skips the repaint; every other path
				// clamps into maxVal and LowerRange.
				if (value == _upperVal)
				{
					return;
				}
				//if attempt to set upper above the scale maximum, stick with the maximum
				else if (value > maxVal)
				{
					this._upperVal = maxVal;
				}
				//if attempt to set upper lower than lower
				else if (value < LowerRange)
				{
					// Upper is never allowed below lower, so the two handles can meet but never
					// cross.
					this._upperVal = LowerRange;
				}
				else
				{
					this._upperVal = value;
				}
				this.Invalidate();
			}
		}

		#endregion


		#region Overridden Methods


		/// <summary>
		/// This user control doesn't really have a background so the empty paint methods are overridden
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{ }

		/// <summary>
		/// OnPaint override method. This method draws the background, the ticks and the sliders
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// The bar image is stretched to the full client height; the space to its right is
			// filled with the background image.
			e.Graphics.DrawImage(UserControlResources.TrackBarMaxMinBar, 0, 0, UserControlResources.TrackBarMaxMinBar.Width, this.ClientRectangle.Height);

			System.Drawing.Rectangle newBounds = new System.Drawing.Rectangle(new System.Drawing.Point(UserControlResources.TrackBarMaxMinBar.Width, 0), new System.Drawing.Size(this.ClientRectangle.Width - UserControlResources.TrackBarMaxMinBar.Width, this.ClientRectangle.Height));

			e.Graphics.DrawImage(UserControlResources.TrackBarMaxMinBackground, newBounds);



			//bounds for the tick section. Starts half a button down, 10 px wide at the right
			System.Drawing.Rectangle newBounds1 = newBounds;
			newBounds1.X = newBounds.Right - 10;
			// The ticks start half a button down and stop half a button from the bottom, the span
			// the handle centres move through.
			newBounds1.Y = UserControlResources.TrackBarMaxMinBarButton.Height / 2;
			newBounds1.Height = newBounds1.Height - UserControlResources.TrackBarMaxMinBarButton.Height;


			//cover the column below the tick section
			e.Graphics.FillRectangle(Brushes.LimeGreen,
							//X
							UserControlResources.TrackBarMaxMinBar.Width,
							//Y
							newBounds1.Bottom,
							//w
							this.ClientRectangle.Width - (UserControlResources.TrackBarMaxMinBar.Width),
							//h
							this.ClientRectangle.Height - (newBounds1.Bottom)
							);

			// Draw ticks
			DrawTicks(e.Graphics, newBounds1, Pens.White, 5);

			CalculatePixelPositions();
			// Pixel positions are capped so a handle is never drawn past the bottom edge, even
			// when a value below the scale would map beyond it.
			if (v1PixelPosition + UserControlResources.TrackBarMaxMinBarButton.Size.Height > this.Height)
			{
				v1PixelPosition = this.Height - UserControlResources.TrackBarMaxMinBarButton.Size.Height;
			}

			if (v2PixelPosition + UserControlResources.TrackBarMaxMinBarButton.Size.Height > this.Height)
			{
				v2PixelPosition = this.Height - UserControlResources.TrackBarMaxMinBarButton.Size.Height;
			}

			v1bounds = new System.Drawing.Rectangle(new System.Drawing.Point(0, v1PixelPosition), UserControlResources.TrackBarMaxMinBarButton.Size);
			v2bounds = new System.Drawing.Rectangle(new System.Drawing.Point(0, v2PixelPosition), UserControlResources.TrackBarMaxMinBarButton.Size);

			arrow1Bounds = v1bounds;
			arrow2Bounds = v2bounds;

			// Arrows sit just right of the handle, half its height tall and centred on it
			// vertically.
			arrow1Bounds.X += v1bounds.Width + 2;
			arrow2Bounds.X += v2bounds.Width + 2;


			//position of red arrows for range
			arrow1Bounds.Y += v1bounds.Height / 4;
			arrow1Bounds.Height = v1bounds.Height / 2;

			arrow2Bounds.Y += v2bounds.Height / 4;
			arrow2Bounds.Height = v2bounds.Height / 2;

			//give arrows some depth away from client grid
			arrow1Bounds.Width = arrow1Bounds.Width * 2;
			arrow2Bounds.Width = arrow2Bounds.Width * 2;

			drawArrow(e.Graphics, arrow1Bounds, Brushes.Red);
			drawArrow(e.Graphics, arrow2Bounds, Brushes.Red);

			e.Graphics.DrawImage(UserControlResources.TrackBarMaxMinBarButton, v1bounds);
			e.Graphics.DrawImage(UserControlResources.TrackBarMaxMinBarButton, v2bounds);
		}

		private void DrawCruiseAltitudeSlider(System.Drawing.Graphics g, int yInvert)
		{
			// Draws a marker at the position for 3000, offset 30 pixels from yInvert.
			int y = yInvert - ScaleToPixel(3000) + 30;

			g.FillEllipse(Brushes.DarkBlue, 0, y - 8, 16, 16);
			using (Pen p = new Pen(Brushes.White, 4))
			{
				g.DrawLine(p, 1, y, 15, y);

			}
		}

		private void DrawTicks(System.Drawing.Graphics g, Rectangle rect, Pen pen, int gap)
		{
			for (int i = rect.Top; i < rect.Bottom; i++)
			{
				// A line is drawn on every y divisible by gap, so tick placement follows absolute
				// client rows, not the top of the rectangle.
				if (i % gap == 0)
				{
					g.DrawLine(pen, rect.X, i, rect.Right, i);
				}
			}
		}


		// Draws a right-pointing arrow based on given Boundaries
		private void drawArrow(Graphics g, Rectangle bounds, Brush brush)
		{
			List<Point> points = new List<Point>();
			points.Add(bounds.Location);
			points.Add(new Point(bounds.Location.X, bounds.Location.Y + bounds.Height));
			points.Add(new Point(bounds.Location.X + bounds.Width, bounds.Location.Y + (bounds.Height / 2)));
			g.FillPolygon(brush, points.ToArray());
		}
		#endregion

		/// <summary>
		/// This method is called to calculate the pixel positions of the travel limits elements
		/// </summary>
		private void CalculatePixelPositions()
		{
			v1PixelPosition = this.ScaleToPixel(this.LowerRange);
			v2PixelPosition = this.ScaleToPixel(this.UpperRange);
		}

		/// <summary>
		/// Converts a pixel value to a slider value
		/// </summary>
		/// <param name="pixel">The pixel to be converted</param>
		/// <returns>A scaled value for the slider</returns>
		protected int PixelToScale(int pixel)
		{
			// Inverse of ScaleToPixel: pixel 0 maps to maxVal and the bottom travel pixel maps to
			// 0. Example: Height 220, button 20, maxVal 1000, pixel 50 gives 1000 - 50*1000/200 =
			// 750. Integer division truncates, so the result can be off by one step from the
			// dragged spot.
			return this.maxVal - (pixel * this.maxVal / (this.Height - UserControlResources.TrackBarMaxMinBarButton.Size.Height));
		}

		/// <summary>
		/// Converts a scale value to a pixel value
		/// </summary>
		/// <param name="scale">The value to be converted</param>
		/// <returns>A pixel value for the control</returns>
		protected int ScaleToPixel(int scale)
		{
			// Top of the control is maxVal and the bottom of the travel is zero; a button height
			// is taken off so the handle at zero still fits. Example: Height 220, button 20,
			// maxVal 1000, scale 250 gives 750*200/1000 = 150. A maxVal of zero divides by zero
			// here.
			return (this.maxVal - scale) * (this.Height - UserControlResources.TrackBarMaxMinBarButton.Size.Height) / this.maxVal;
		}

		#region Mouse Events

		//when the mouse button is released, the dragged slider reports its new value and dragging ends.
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (dragv1 || dragv2)
			{
				this.Invalidate();
			}

			// Events fire only on release, once per drag, not on each mouse move, so listeners see
			// the final value.
			if (dragv1 && LowerRangeChanged != null)
			{
				LowerRangeChanged(this, new EventArgs());
			}
			if (dragv2 && UpperRangeChanged != null)
			{
				UpperRangeChanged(this, new EventArgs());
			}

			// Both flags are cleared after the events are raised so the handlers can still tell
			// which handle moved.
			dragv1 = false;
			dragv2 = false;

			toolTip1.Hide(this);
		}

		/// <summary>
		/// Override of the OnMouseMove method. The method is used to drag the sliders, between their travel limits.
		/// It is also used to restrict the sliders so they don't cross.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// The cursor is taken as the middle of the handle, so half a button is taken off
			// before converting, keeping the handle centred under the mouse.
			int newVal = PixelToScale(e.Y - UserControlResources.TrackBarMaxMinBarButton.Height / 2);

			if (dragv1)
			{
				this.LowerRange = newVal;

				toolTip1.Show(Vocabulary.GetFormat("TrackBarMaxMin.Min", LowerRange) + Vocabulary.GetEnumText(_unitSettings.AltitudeUnit, true), this, this.Width, this.ScaleToPixel(this.LowerRange));
			}
			else if (dragv2)
			{
				this.UpperRange = newVal;

				// At the top of the scale the upper limit is shown as infinity, not as a number
				// with a unit.
				if (this.UpperRange >= MaxValue)
				{
					toolTip1.Show(Vocabulary.GetText("TrackBarMaxMin.Infinity"), this, this.Width, this.ScaleToPixel(this.UpperRange));
				}
				else
				{
					toolTip1.Show(Vocabulary.GetFormat("TrackBarMaxMin.Max", UpperRange) + Vocabulary.GetEnumText(_unitSettings.AltitudeUnit, true), this, this.Width, this.ScaleToPixel(this.UpperRange));
				}
			}
			// Update paints the pending invalidation right away so the handle follows the mouse
			// while dragging.
			this.Update();
		}

		/// <summary>
		/// Called when the mouse button is pressed down
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Pixel positions are refreshed here so they match the current size and values before
			// the click is judged.
			CalculatePixelPositions();

			//a double click moves the nearest slider straight to the clicked value
			int clickedValue = PixelToScale(e.Y);
			// A double click moves a handle at once and starts no drag, so no change event is
			// raised on release.
			if (e.Clicks > 1)
			{
				if (clickedValue < LowerRange)
				{
					LowerRange = clickedValue;
				}
				else if (clickedValue > UpperRange)
				{
					UpperRange = clickedValue;
				}
				else if (clickedValue > LowerRange && clickedValue < UpperRange)
				{
					int lowerDistance = Math.Abs(clickedValue - LowerRange);
					int upperDistance = Math.Abs(clickedValue - UpperRange);
					// On a tie the upper handle wins.
					if (lowerDistance < upperDistance)
					{
						LowerRange = clickedValue;
					}
					else UpperRange = clickedValue;
				}
			}
			else if (dragv1)
			{
				LowerRange = clickedValue;
			}
			else if (dragv2)
			{
				UpperRange = clickedValue;
			}
			else if (clickedValue < LowerRange)
			{
				dragv1 = true;
			}
			else if (clickedValue > UpperRange)
			{
				dragv2 = true;
			}
			else if (clickedValue > LowerRange && clickedValue < UpperRange)
			{
				int lowerDistance = Math.Abs(clickedValue - LowerRange);
				int upperDistance = Math.Abs(clickedValue - UpperRange);

				if (lowerDistance < upperDistance)
				{
					dragv1 = true;
				}
				else dragv2 = true;
			}

			this.Invalidate();
		}
		#endregion
	}
}
