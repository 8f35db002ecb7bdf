using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;

namespace PRITEDEX.Freedom.Desktop.UI
{
	/// <summary>
	/// The CanvasController class is responsible for creation, clearing and
	/// updating of a single in-memory canvas.
	/// </summary>
	internal class CanvasController : ICanvas, IDisposable
	{
		#region Static Data Members
		private const int POINTS_IN_CIRCLE = 36;
		#endregion
		private Bitmap _canvas;
		private Graphics _graphics;
		private int _width;
		private int _height;
		private double[] _cosines;
		private double[] _sins;
		private static string FONT_FAMILY = "Arial";
		private Rectangle _clipRegion;

		/// <summary>
		/// Initializes a new instance of the CanvasController class.
		/// </summary>
		public CanvasController()
			: base()
		{
			_sins = new double[POINTS_IN_CIRCLE];
			_cosines = new double[POINTS_IN_CIRCLE];

			double angle;
			for (int i = 0; i < POINTS_IN_CIRCLE; i++)
			{
				// Each step is 360/36 = 10 degrees, so i = 9 gives angle = PI/2.
				angle = 2 * Math.PI * ((double)i / (double)POINTS_IN_CIRCLE);
				_sins[i] = Math.Sin(angle);
				_cosines[i] = Math.Cos(angle);
			}
		}

		/// <summary>
		/// Get circle points based on a Rectangle's height and width.
		/// </summary>
		/// <param name="ellipse">Rectangle that is reading the height and width</param>
		public Point[] GetCirclePoints(Rectangle ellipse)
		{
			int radius = ellipse.Width / 2;
			Point[] points = new Point[POINTS_IN_CIRCLE];
			for (int i = 0; i < POINTS_IN_CIRCLE; i++)
			{
				// Only Width sets the radius, so a non-square rectangle still gives a circle,
				// anchored at its top-left. Sin gives x and cos gives y, so point 0 is straight
				// below the centre. Rectangle(10,10,20,20) gives radius 10, centre (20,20) and
				// point 0 at (20,30). An odd width loses a pixel: 21 also gives radius 10.
				points[i] = new Point(ellipse.X + radius + (int)(_sins[i] * radius), ellipse.Y + radius + (int)(_cosines[i] * radius));
			}
			return points;
		}

		#region ICanvas
		/// <summary>
		/// Take an ICanvas and copy it to a new ICanvas. Includes all display data. This calls Blit to do this.
		/// </summary>
		/// <param name="source">ICanvas source, will not be modified.</param>
		public void CopyFrom(ICanvas source)
		{
			// The source draws straight into this canvas's Graphics, so GenerateCanvas must have
			// run on this instance first.
			source.Blit(_graphics, this.ViewRegion);
		}

		/// <summary>
		/// Take an ICanvas and copy it to a new ICanvas using the Rectangle destination. Calls Blit with the Rectangle destination and a new Rectangle location.
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="destination">Rectangle, destination that will be copied to</param>
		public void Blit(Graphics g, Rectangle destination)
		{
			// Destination is in the same coordinates as ViewRegion, so the source pixels are
			// offset by its origin. With ViewRegion at (100,50), destination (110,60,30,20) reads
			// canvas pixels from (10,10).
			Rectangle position = new Rectangle(destination.X - this.ViewRegion.X, destination.Y - this.ViewRegion.Y, destination.Width, destination.Height);
			this.Blit(g, destination, position);

		}

		/// <summary>
		/// Take an ICanvas and copy it to a new ICanvas using the Rectangle destination and a given Rectangle position. Includes all display data. This is responsible for the copy.
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="destination">Rectangle, destination that will be copied to</param>
		/// <param name="position">Rectangle, position source</param>
		public void Blit(Graphics g, Rectangle destination, Rectangle position)
		{
			// The clip stays set on the caller's Graphics after this returns.
			g.SetClip(destination);
			// This overload copies the position rectangle at its pixel size; it does not stretch
			// it to destination's size.
			g.DrawImage(_canvas, destination.Location.X, destination.Location.Y, position, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// This method creates a new ICanvas with a height and width given.
		/// </summary>
		/// <remarks>
		/// The calling environment is responsible for disposing of this entity in due course.
		/// </remarks>
		/// <param name="width">int, width that the new ICanvas will have</param>
		/// <param name="height">int, height that the new ICanvas will have</param>
		/// <returns>An instance of the ICanvas interface.</returns>
		public ICanvas GenerateCanvas(int width, int height)
		{
			// Returns this same instance, not a new one. ViewRegion and ClipRegion reset to the
			// whole bitmap. Every drawing member needs _graphics, so nothing may draw before this
			// call.
			_width = width;
			_height = height;
			_canvas = new Bitmap(_width, _height, PixelFormat.Format32bppArgb);
			_graphics = Graphics.FromImage(_canvas);
			this.ViewRegion = _clipRegion = new Rectangle(new Point(0, 0), _canvas.Size);
			_graphics.SmoothingMode = SmoothingMode.HighQuality;
			_graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
			return this;
		}

		/// <summary>
		/// Get/Set clip region of the canvas
		/// </summary>
		public Rectangle ClipRegion
		{
			get { return _clipRegion; }
			// The setter touches _graphics, so it throws if GenerateCanvas has not run.
			set { _clipRegion = value; _graphics.SetClip(_clipRegion); }
		}

		/// <summary>
		/// Gets the current view region, a rectangular portion of the 2D bitmap
		/// image that is of known size.
		/// </summary>
		public Rectangle ViewRegion { get; set; }

		/// <summary>
		/// Number of bytes per pixel of the canvas.
		/// </summary>
		public int BytesPerPixel
		{
			// Matches the Format32bppArgb bitmap created in GenerateCanvas.
			get { return 4; }
		}

		/// <summary>
		/// Read accessor for the _width field.
		/// </summary>
		/// <returns>Returns the width of the canvas in integer pixels.</returns>
		public int Width
		{
			get { return _width; }
		}

		/// <summary>
		/// Read accessor for the _height field.
		/// </summary>
		/// <returns>Returns the height of the canvas in integer pixels.</returns>
		public int Height
		{
			get { return _height; }
		}

		public void RotateImage(ICanvas source, int xTopLeft, int yTopLeft, ref short[] xiCos, ref short[] xiSin, ref short[] yiCos, ref short[] yiSin, ref short[] xOffsets, ref int[] yOffsets)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Clears the canvas.
		/// </summary>
		public void Clear(Color color)
		{
			using (SolidBrush brush = new SolidBrush(color))
				this._graphics.FillRectangle(brush, 0, 0, this.Width, this.Height);
		}

		/// <summary>
		/// Draws a polygon on the canvas.
		/// </summary>
		/// <param name="points">An array of ints that contain the points of the polygon.</param>
		/// <param name="penWidth">The width of the pen to use to draw the polygon.</param>
		public void DrawPolygon(Point[] points, float penWidth, Color color, bool dashed)
		{
			using (Pen pen = new Pen(color, penWidth))
			{
				if (dashed)
				{
					pen.DashStyle = DashStyle.Dash;
				}
				this._graphics.DrawPolygon(pen, points);
			}
		}

		/// <summary>
		/// Fills a polygon on the canvas.
		/// </summary>
		/// <param name="points">An array of ints that contain the points of the polygon.</param>
		public void FillPolygon(Point[] points, Color color, Byte transparency)
		{
			using (SolidBrush brush = new SolidBrush(color))
				this._graphics.FillPolygon(brush, points);
		}

		/// <summary>
		/// Hatches a polygon on the canvas.
		/// </summary>
		/// <param name="points">An array of ints that contain the points of the polygon.</param>
		/// <param name="color">The color of the hatching.</param>
		public void HatchPolygon(Point[] points, Color color)
		{
			// The 50% pattern leaves every other pixel transparent, so what is underneath shows
			// through.
			using (HatchBrush hb = new HatchBrush(HatchStyle.Percent50, color, Color.Transparent))
				this._graphics.FillPolygon(hb, points);
		}

		/// <summary>
		/// Draws an ellipse on the canvas.
		/// </summary>
		/// <param name="bounds">The bounds of the circle</param>
		/// <param name="penWidth">The width of the pen</param>
		/// <param name="color">The color of the circle</param>
		public void DrawEllipse(Rectangle bounds, float penWidth, Color color)
		{
			this.DrawPolygon(GetCirclePoints(bounds), penWidth, color, false);
		}

		/// <summary>
		/// Fills an ellipse on the canvas.
		/// </summary>
		/// <param name="bounds">The bounds of the circle</param>
		/// <param name="color">The fill color</param>
		public void FillEllipse(Rectangle bounds, Color color)
		{
			FillPolygon(GetCirclePoints(bounds), color, 255);
		}

		/// <summary>
		/// Hatches an ellipse on the canvas.
		/// </summary>
		/// <param name="bounds">The bounds of the circle</param>
		/// <param name="color">The color of the hatching</param>
		public void HatchEllipse(Rectangle bounds, Color color)
		{
			this.HatchPolygon(GetCirclePoints(bounds), color);
		}

		/// <summary>
		/// Draws a line on the canvas.
		/// </summary>
		/// <param name="point1">The start of the line</param>
		/// <param name="point2">The end of the line</param>
		/// <param name="penWidth">The width of the line to draw</param>
		public void DrawLine(Point point1, Point point2, float penWidth, Color color)
		{
			using (Pen pen = new Pen(color, penWidth))
				this._graphics.DrawLine(pen, point1.X, point1.Y, point2.X, point2.Y);
		}

		/// <summary>
		/// Draws a polyline on the canvas.
		/// </summary>
		/// <param name="points">An array of ints that contain the points of the line.</param>
		/// <param name="penWidth">The width of the pen to use to draw the polyline.</param>
		public void DrawLines(Point[] points, float penWidth, Color color, bool dashed)
		{
			using (Pen pen = new Pen(color, penWidth))
			{
				if (dashed)
				{
					pen.DashStyle = DashStyle.Dash;
				}
				this._graphics.DrawLines(pen, points);
			}
		}

		/// <summary>
		/// This method draws icons onto the canvas.
		/// </summary>
		/// <param name="imagePath">The file path to the icon image.</param>
		/// <param name="points">The locations at which the icon should be drawn.</param>
		public void DrawIcons(string imagePath, IEnumerable<Point> points)
		{
			// Unlike DrawImage, a missing file makes this constructor throw.
			using (Bitmap iconBitmap = new Bitmap(imagePath))
			{
				// Use of the iconBitmap Image here is to ensure that the Icon is taken as Source-Over ARGB.
				// The GDI+ Graphics::DrawImage method would avail of the alpha in a Icon, but would not
				// support transparency amongst overlaying icons without this trick.
				foreach (Point point in points)
				{
					// Each icon is scaled to 40x40 and centred on its point, which is why 20 is
					// subtracted.
					_graphics.DrawImage(iconBitmap, new Rectangle(point.X - 20, point.Y - 20, 40, 40));
				}
			}
		}

		/// <summary>
		/// Draws an image on the canvas.
		/// </summary>
		/// <param name="imagePath">The file path to the image.</param>
		/// <param name="destination">The rectangle denoting the intended location of the image within the canvas.</param>
		public void DrawImage(string imagePath, Rectangle destination)
		{
			// A missing file draws nothing and raises no error.
			if (!File.Exists(imagePath))
				return;

			using (Image image = Image.FromFile(imagePath))
			{
				if (_graphics != null)
				{
					_graphics.DrawImage(image, destination);
				}
			}
		}

		/// <summary>
		/// Overloaded. Fills an ellipse on the canvas with transparency.
		/// </summary>
		/// <param name="bounds">The bounds of the circle.</param>
		/// <param name="color">The fill color.</param>
		/// <param name="transparency">The transparency of the ellipse.</param>
		public void FillEllipse(Rectangle bounds, Color color, Byte transparency)
		{
			// Transparency replaces the colour's own alpha: 255 is opaque and 0 is invisible.
			this.FillEllipse(bounds, Color.FromArgb(transparency, color));
		}

		/// <summary>
		/// Overloaded. Adds text to the canvas with a background.
		/// </summary>
		/// <param name="text">The text to draw.</param>
		/// <param name="topLeft">The top left corner of the text.</param>
		/// <param name="foreColor">The color of the text.</param>
		/// <param name="backColor">The background color of the text.</param>
		/// <param name="fontHeight">The font size.</param>
		/// <param name="centered">Whether the text is centered on the given point.</param>
		public void DrawText(string text, Color foreColor, Color backColor, int fontHeight, Point topLeft, bool centered)
		{
			DrawText(text, foreColor, backColor, System.Drawing.Color.Black, 0, fontHeight, topLeft, centered);
		}

		/// <summary>
		/// Overloaded.
		/// </summary>
		/// <param name="text">The text to draw.</param>
		/// <param name="foreColor">Font color.</param>
		/// <param name="backColor">Font backcolor.</param>
		/// <param name="fontHeight">Font height</param>
		/// <param name="area">Area written to.</param>
		public void DrawText(string text, Color foreColor, Color backColor, int fontHeight, Rectangle area)
		{
			DrawText(text, foreColor, backColor, Color.Black, 0, fontHeight, area);
		}

		/// <summary>
		/// Adds text to the canvas with a border and background.
		/// </summary>
		/// <param name="text">The text to draw.</param>
		/// <param name="foreColor">The color of the text.</param>
		/// <param name="backColor">The background color of the text.</param>
		/// <param name="borderColor">The border color of the text.</param>
		/// <param name="borderWidth">The width of the border.</param>
		/// <param name="fontHeight">The font size.</param>
		/// <param name="area">The rectangular bounding box within which to confine the text.</param>
		public void DrawText(string text, Color foreColor, Color backColor, Color borderColor, int borderWidth, int fontHeight, Rectangle area)
		{
			// Fudges for better representation of the text area.
			area.X = area.X;
			// The whole box moves down 2 pixels; its height is unchanged, so the bottom edge moves
			// too.
			area.Y = area.Y + 2;

			using (var backBrush = new SolidBrush(backColor))
			{
				// The size is scaled by DPI so the pixel height stays the same whatever the DPI.
				// At 96 DPI, fontHeight 12 gives 64*12/96 = 8 points, about 10.7 pixels. The
				// multiplication is int and the division is float.
				using (var font = new Font(new FontFamily(FONT_FAMILY), 64 * fontHeight / this._graphics.DpiY, System.Drawing.FontStyle.Regular))
				{
					// The border is stroked before the fill. The pen is centred on the edge, so
					// the fill paints over its inner half.
					if (borderWidth > 0)
					{
						using (var borderPen = new Pen(borderColor, borderWidth))
						{
							this._graphics.DrawRectangle(borderPen, area);
						}
					}

					if (backColor != Color.Transparent)
						this._graphics.FillRectangle(backBrush, area);

					// The same brush is reused for the text once the background has been drawn.
					backBrush.Color = foreColor;

					var size = this._graphics.MeasureString(text, font);

					// Text is centred in area both ways. Text larger than area starts left of or
					// above it and is not clipped to it.
					this._graphics.DrawString(text, font, backBrush, area.X + ((area.Width - size.Width) / 2), area.Y + ((area.Height - size.Height)/2));
				}
			}
		}

		/// <summary>
		/// Overloaded method: adds text to a specific point on the canvas with a border, background, and coordinates.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="foreColor"></param>
		/// <param name="backColor"></param>
		/// <param name="borderColor"></param>
		/// <param name="borderWidth"></param>
		/// <param name="fontHeight"></param>
		/// <param name="topLeft"></param>
		/// <param name="centered"></param>
		public void DrawText(string text, Color foreColor, Color backColor, Color borderColor, int borderWidth, int fontHeight, Point topLeft, bool centered)
		{
			using (var backBrush = new System.Drawing.SolidBrush(backColor))
			{
				using (var font = new Font(new FontFamily(FONT_FAMILY), 64 * fontHeight / this._graphics.DpiY, System.Drawing.FontStyle.Regular))
				{
					var size = this._graphics.MeasureString(text, font);

					if (centered)
					{
						// With centered set, the given point becomes the centre of the measured
						// text box.
						topLeft.X -= (int)(size.Width / 2);
						topLeft.Y -= (int)(size.Height / 2);
					}

					if (borderWidth > 0 || backColor != System.Drawing.Color.Transparent)
					{
						// The +1 covers the fraction lost when the float size is cut to int.
						var area = new Rectangle(topLeft.X, topLeft.Y, (int)size.Width + 1, (int)size.Height + 1);

						if (borderWidth > 0)
						{
							using (var borderPen = new Pen(borderColor, borderWidth))
							{
								_graphics.DrawRectangle(borderPen, area);
							}
						}

						if (backColor != Color.Transparent)
							_graphics.FillRectangle(backBrush, area);
					}
					//Draw the text itself

					backBrush.Color = foreColor;
					_graphics.DrawString(text, font, backBrush, topLeft.X, topLeft.Y);
				}
			}
		}

		/// <summary>
		/// Disposes of the underlying unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// Both may still be null if GenerateCanvas was never called.
			if (_graphics != null)
				_graphics.Dispose();
			if (_canvas != null)
				_canvas.Dispose();
		}

		public void BeginDraw() { }

		public void EndDraw() { }

		public void RotateImage(int xTopLeft, int yTopLeft, ref short[] xiCos, ref short[] xiSin, ref short[] yiCos, ref short[] yiSin, ref short[] xOffsets, ref int[] yOffsets)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
}
