/*
 * Chooses how airfields are drawn from the zoom level. Below 5 nothing is drawn, and at 5–6 a thin
 * 10-pixel outline circle is drawn. At 7–8 the circle is white-filled, 20 pixels across and
 * outlined in dark blue. From 9 up it also gets the upper-cased name on a half-transparent white
 * box. Each painter is a nested class that creates its own GDI+ brushes and pens with the instance
 * and releases them in Dispose. Every painter draws only at the first draw point. It returns false
 * and draws nothing when no point is given or the entity is not an AirfieldDefinition.
 */
using System;
using System.Drawing;
using Garvelin.Components.Common;
using Garvelin.Vector;
using Garvelin.Vector.Drawing;
using PRITEDEX.Freedom.Drawing;

namespace PRITEDEX.Freedom.DataAccess.Airfields
{
	public class AirfieldPainterFactory : IRenderContextProvider
	{
		private class DetailedAirfieldPainter : IPainter, System.IDisposable
		{
			public void Dispose()
			{
				// Releases all four GDI+ objects, so the painter can't draw after this.
				_textBrush.Dispose();
				_textBackgroundBrush.Dispose();
				_iconPen.Dispose();
				_iconBrush.Dispose();
			}

			public bool Paint(Graphics g, IVectorDefinition entity, PointF[] drawPoints, ICoordinateConverter coordinateConverter, float rotationRadians)
			{
				if (drawPoints.Length < 1 || !(entity is AirfieldDefinition))
				{
					return false;
				}
				AirfieldDefinition airfieldDefinition = (AirfieldDefinition)entity;
				PointF pointF = drawPoints[0];
				g.FillEllipse(_iconBrush, pointF.X - 10f, pointF.Y - 10f, 20f, 20f);
				g.DrawEllipse(_iconPen, pointF.X - 10f, pointF.Y - 10f, 20f, 20f);
				string name = airfieldDefinition.Name;
				SizeF sizeF = g.MeasureString(name, VectorManager.DefaultFont);
				// The label box starts 16 pixels right of the centre, clear of the circle edge at
				// +10. Its top lines up with the circle top, and the measured width and height are
				// truncated to whole pixels.
				g.FillRectangle(_textBackgroundBrush, new System.Drawing.RectangleF(pointF.X + 16f, pointF.Y - 10f, (int)sizeF.Width, (int)sizeF.Height));
				g.DrawString(name, VectorManager.DefaultFont, _textBrush, pointF.X + 16f, pointF.Y - 10f);
				return true;
			}

			private readonly SolidBrush _textBrush = new SolidBrush(Color.DarkBlue);

			private readonly SolidBrush _textBackgroundBrush = new SolidBrush(Color.FromArgb(128, Color.White));

			private readonly SolidBrush _iconBrush = new SolidBrush(Color.White);

			private readonly Pen _iconPen = new Pen(Color.DarkBlue, 3f);
		}

		private class AirfieldIconPainter : IPainter, System.IDisposable
		{
			public bool Paint(Graphics g, IVectorDefinition entity, PointF[] drawPoints, ICoordinateConverter coordinateConverter, float rotationRadians)
			{
				if (drawPoints.Length < 1 || !(entity is AirfieldDefinition))
				{
					return false;
				}
				PointF pointF = drawPoints[0];
				g.FillEllipse(_iconBrush, pointF.X - 10f, pointF.Y - 10f, 20f, 20f);
				g.DrawEllipse(_iconPen, pointF.X - 10f, pointF.Y - 10f, 20f, 20f);
				return true;
			}

			public void Dispose()
			{
				_iconBrush.Dispose();
				_iconPen.Dispose();
			}

			private readonly SolidBrush _iconBrush = new SolidBrush(Color.White);

			private readonly Pen _iconPen = new Pen(Color.DarkBlue, 3f);
		}

		private class SimpleAirfieldIconPainter : IPainter, System.IDisposable
		{
			public bool Paint(Graphics g, IVectorDefinition entity, PointF[] drawPoints, ICoordinateConverter coordinateConverter, float rotationRadians)
			{
				if (drawPoints.Length < 1 || !(entity is AirfieldDefinition))
				{
					return false;
				}
				PointF pointF = drawPoints[0];
				g.DrawEllipse(_iconPen, pointF.X - 5f, pointF.Y - 5f, 10f, 10f);
				return true;
			}

			public void Dispose()
			{
				_iconPen.Dispose();
			}

			private readonly Pen _iconPen = new Pen(Color.DarkBlue, 1f);
		}

		[NotNull]
		public IPainter[] GetEntityPainters(int zoomlevel, ICoordinateConverter converter)
		{
			// Bands are checked in rising order. For example, zoom 6 fails the first test and
			// passes the second, so it gets the simple icon. Zoom 9 or more falls through to the
			// detailed painter.
			if (zoomlevel < 5)
			{
				return new IPainter[0];
			}
			if (zoomlevel < 7)
			{
				return new IPainter[1]
				{
					new SimpleAirfieldIconPainter()
				};
			}
			if (zoomlevel < 9)
			{
				return new IPainter[1]
				{
					new AirfieldIconPainter()
				};
			}
			// A new painter, with new brushes and pens, is built on every call.
			return new IPainter[1]
			{
				new DetailedAirfieldPainter()
			};
		}
	}
}
