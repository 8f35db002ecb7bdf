/*
 * Chooses how navaids are drawn on the map from the zoom level and holds the three painters that
 * do the drawing. GetEntityPainters returns no painter below zoom 5, a small filled icon up to 6,
 * an outlined icon up to 8 and the detailed painter from 9 on. Each painter accepts only a
 * NavaidDefinition with at least one draw point and picks a shape from its NavaidType. The
 * detailed painter draws nothing of its own: it hands the shape to a NavaidIconPainter it owns and
 * releases that painter when it is disposed.
 */
using System;
using System.Drawing;
using Garvelin.Vector;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Drawing;

namespace PRITEDEX.Freedom.DataAccess.Navaids
{
    public class NavaidPainterFactory : IRenderContextProvider
    {
        /// <summary>
        /// Every branch returns a new array and never null, so the caller can loop over it
        /// directly; below zoom 5 the empty array means navaids are not drawn at all.
        /// </summary>
        [Garvelin.Components.Common.NotNull]
        public IPainter[] GetEntityPainters(int zoomlevel, Freedom.Drawing.ICoordinateConverter converter)
        {
            // Thresholds are checked in rising order, so zoom 6 falls to the simple icon, 8 to the
            // outlined icon and 9 or more to the detailed painter.
            if (zoomlevel < 5)
            {
                return new IPainter[] { };
            }
            else if (zoomlevel < 7)
            {
                return new IPainter[] {new SimpleNavaidIconPainter()};
            }
            else if (zoomlevel < 9)
            {
                return new IPainter[] { new NavaidIconPainter() };
            }
            else
            {
                return new IPainter[] { new DetailedNavaidPainter() };
            }
        }

        /// <summary>
        /// Painter for zoom 9 and up; the icon itself comes from the NavaidIconPainter it holds.
        /// </summary>
        private class DetailedNavaidPainter : IPainter, IDisposable
        {
            /// <summary>
            /// White at alpha 128 out of 255 gives a half-transparent background; it is created and
            /// disposed with the painter.
            /// </summary>
            private readonly SolidBrush _textBackgroundBrush = new SolidBrush(Color.FromArgb(128, Color.White));
            private readonly SolidBrush _textBrush = new SolidBrush(Color.DarkBlue);

            private readonly NavaidIconPainter _iconPainter = new NavaidIconPainter();


            public void Dispose()
            {
                // Releases the owned icon painter together with the two text brushes, since this
                // class creates all of them.
                _iconPainter.Dispose();
                _textBrush.Dispose();
                _textBackgroundBrush.Dispose();
            }


            public bool Paint(Graphics g, IVectorDefinition entity, PointF[] drawPoints, Freedom.Drawing.ICoordinateConverter coordinateConverter, float rotationRadians)
            {
                // Returns false without drawing when there is no draw point or the entity is not a
                // navaid; the cast below depends on this check.
                if (drawPoints.Length < 1 || !(entity is NavaidDefinition))
                {
                    return false;
                }

                var navaid = (NavaidDefinition)entity;

                var origin = drawPoints[0];

                // The icon is centred on point (0,0) of the Graphics coordinate space.
                _iconPainter.PaintNavaidIcon(g, PointF.Empty, navaid);
                return true;
            }

            public void BeginPaint(Graphics g)
            {
            }

            public void EndPaint(Graphics g)
            {
            }
        }

		/// <summary>
		/// Draws a full-size icon: a white fill outlined with a 3-pixel dark blue pen, with the
		/// shape chosen by navaid type.
		/// </summary>
		private class NavaidIconPainter : IPainter, IDisposable
		{
			private readonly SolidBrush _iconBrush = new SolidBrush(Color.White);
			
			private readonly Pen _iconPen = new Pen(Color.DarkBlue, 3.0f);

			/// <summary>
			/// Dark blue at alpha 72 out of 255, used only for the faint halo around NDB icons.
			/// </summary>
			private readonly SolidBrush _ndbIconBrush = new SolidBrush(Color.FromArgb(72, Color.DarkBlue)); 


			public bool Paint(Graphics g, IVectorDefinition entity, PointF[] drawPoints, Freedom.Drawing.ICoordinateConverter coordinateConverter, float rotationRadians)
			{
				// Same guard as the other painters: no draw point or a non-navaid entity gives
				// false and nothing is drawn.
				if (drawPoints.Length < 1 || !(entity is NavaidDefinition))
				{
					return false;
				}

				var origin = drawPoints[0];            

			    PaintNavaidIcon(g, PointF.Empty, (NavaidDefinition) entity);
				return true;
			}
			
			public void BeginPaint(Graphics g)
			{
			}
			
			public void EndPaint(Graphics g)
			{
			}

			public void Dispose()
			{
				_iconBrush.Dispose();
				_iconPen.Dispose();
			}

		    /// <summary>
		    /// Public so DetailedNavaidPainter can reuse these shapes; every shape is centred on
		    /// location.
		    /// </summary>
		    public void PaintNavaidIcon(Graphics g, PointF location, NavaidDefinition entity)
		    {
		        switch (entity.NavaidType)
		        {
		            case Garvelin.Components.Common.NAVAIDType.VHF:
		                // Flat-sided hexagon 24 pixels wide (x from -12 to +12) and 20 high (y
		                // from -10 to +10).
		                var pts = new[]
		                {
                            new PointF(location.X - 12, location.Y),
                            new PointF(location.X - 6, location.Y - 10),
                            new PointF(location.X + 6, location.Y - 10),
                            new PointF(location.X + 12, location.Y),
                            new PointF(location.X + 6, location.Y + 10),
                            new PointF(location.X - 6, location.Y + 10)
                        };

		                g.FillPolygon(_iconBrush, pts);
		                g.DrawPolygon(_iconPen, pts);
		                
		                // A 2-pixel circle marks the exact centre point.
		                g.DrawEllipse(_iconPen, location.X - 1, location.Y - 1, 2, 2);
		                break;

		            case Garvelin.Components.Common.NAVAIDType.TACAN:
		            case Garvelin.Components.Common.NAVAIDType.DMETACAN:

		                // Upward triangle 22 pixels wide at the base and 20 high, used for both
		                // TACAN types.
		                var tacPts = new[]
		                {
                            new PointF(location.X - 11, location.Y + 10),
                            new PointF(location.X, location.Y - 10),
                            new PointF(location.X + 11, location.Y + 10),
		                };
		                g.FillPolygon(_iconBrush, tacPts);
                        g.DrawPolygon(_iconPen, tacPts);
		                break;

		            case Garvelin.Components.Common.NAVAIDType.NDB:
		            case Garvelin.Components.Common.NAVAIDType.NDB_DME:

						// Translucent disc 80 pixels across (radius 40) drawn first, so the
						// 20-pixel circle on top stays visible.
						g.FillEllipse(_ndbIconBrush, location.X - 40, location.Y - 40, 80, 80);

		                g.FillEllipse(_iconBrush, location.X - 10, location.Y - 10, 20, 20);
		                g.DrawEllipse(_iconPen, location.X - 10, location.Y - 10, 20, 20);
		                g.DrawEllipse(_iconPen, location.X - 1, location.Y - 1, 2, 2);
		                break;

		            // Any other navaid type gets the NDB circle and centre dot without the halo.
		            default:
		                g.FillEllipse(_iconBrush, location.X - 10, location.Y - 10, 20, 20);
		                g.DrawEllipse(_iconPen, location.X - 10, location.Y - 10, 20, 20);
		                g.DrawEllipse(_iconPen, location.X - 1, location.Y - 1, 2, 2);
		                break;
		        }
		    }
		}

        /// <summary>
        /// Compact painter for zoom 5 and 6: solid dark blue shapes with no outline, about half the
        /// size of NavaidIconPainter's.
        /// </summary>
        private class SimpleNavaidIconPainter : IPainter, IDisposable
        {
            private readonly SolidBrush _iconBrush = new SolidBrush(Color.DarkBlue);

            public bool Paint(Graphics g, IVectorDefinition entity, PointF[] drawPoints, Freedom.Drawing.ICoordinateConverter coordinateConverter, float rotationRadians)
            {
                if (drawPoints.Length < 1 || !(entity is NavaidDefinition))
                {
                    return false;
                }

                var origin = drawPoints[0];

                PaintNavaidIcon(g, PointF.Empty, (NavaidDefinition)entity);
                return true;
            }

            public void BeginPaint(Graphics g)
            {
            }

            public void EndPaint(Graphics g)
            {
            }

            public void Dispose()
            {
                _iconBrush.Dispose();
            }

            /// <summary>
            /// Shapes mirror NavaidIconPainter's at half scale, e.g. the hexagon is 12 by 10 pixels
            /// instead of 24 by 20.
            /// </summary>
            public void PaintNavaidIcon(Graphics g, PointF location, NavaidDefinition entity)
            {
                switch (entity.NavaidType)
                {
                    case Garvelin.Components.Common.NAVAIDType.VHF:
                        var pts = new[]
                        {
                            new PointF(location.X - 6, location.Y),
                            new PointF(location.X - 3, location.Y - 5),
                            new PointF(location.X + 3, location.Y - 5),
                            new PointF(location.X + 6, location.Y),
                            new PointF(location.X + 3, location.Y + 5),
                            new PointF(location.X - 3, location.Y + 5)
                        };

                        g.FillPolygon(_iconBrush, pts);
                        break;

                    case Garvelin.Components.Common.NAVAIDType.TACAN:
                    case Garvelin.Components.Common.NAVAIDType.DMETACAN:

                        var tacPts = new[]
                        {
                            new PointF(location.X - 5, location.Y + 5),
                            new PointF(location.X, location.Y - 5),
                            new PointF(location.X + 5, location.Y + 5),
                        };
                        g.FillPolygon(_iconBrush, tacPts);
                        break;

                    // NDB and every other type share a 10-pixel filled dot here; there is no
                    // separate NDB case.
                    default:
                        g.FillEllipse(_iconBrush, location.X - 5, location.Y - 5, 10, 10);
                        break;
                }
            }
        }
    }
}
