/*
 * Holds the state for one drawing pass of the situational awareness canvas and shares it with the
 * static renderers for indirect fire, obstacles, NBC missions and control measures, which receive
 * this instance. The constructor fixes the context, the visible rect, the coordinate convertor,
 * the scales, the label flag and fonts sized from the zoom level. Public helpers convert between
 * world and screen rects, compute bounds, build pattern fills and strokes, and return coloured
 * symbol icons from a cache that every instance shares. The class also draws direct-fire lines
 * with arrowheads itself, along with the older NBC polygon path. World rects store longitude
 * negated, and ScreenRectfromWorldRect reverses that negation when it projects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Garvelin.Components.Common;
using Garvelin.Charts.Management;
using System.IO;
using Garvelin.Core;
using UIKit;
using Garvelin.OSX.Graphics;
using Garvelin.ThunderCloud.LiveComms;
using CoreText;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using System.Collections;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Components.Authentication;
using OrbatPlayer = Garvelin.Core.OrbatPlayer;


namespace Garvelin.iOS.UI
{
    /// <summary>
    /// Main class containing logic for rendering the situational awareness module on a canvas. 
    /// </summary>
    public class SituationalAwarenessRenderer
    {
        /// <summary>
        /// Every drawing call, including those made by the static renderers, targets this context;
        /// callers pair SaveState and RestoreState around any changes they make to its state.
        /// </summary>
        private CGContext _context;
        public CGContext Context => _context;

        /// <summary>
        /// The visible canvas area, used to skip items that would not appear on screen.
        /// </summary>
        private CGRect _drawRect;
        public CGRect DrawRect => _drawRect; 

        private AreaCoordinateConvertor _coordinateConvertor;
        public AreaCoordinateConvertor CoordinateConvertor => _coordinateConvertor;

        /// <summary>
        /// This cache is static and shared by all instances, and no code here removes entries. Its
        /// key omits scale and doLookup, so the first image cached for an id and colour is returned
        /// for every later call with that pair.
        /// </summary>
        private static Dictionary<String, UIImage> _iconDic = new Dictionary<string, UIImage>();

        /// <summary>
        /// Written by SetLinePattern to hold the pattern-based stroke colour.
        /// </summary>
        private CGColor _colouredPatternColour; 

        private float _screenScale;
        public float ScreenScale => _screenScale;

        /// <summary>
        /// The default value is replaced by the constructor's calculation.
        /// </summary>
        private float _iconScale = 2.0f;
        public float IconScale => _iconScale;

        private float _zoomScale;
       
        private bool _showLabels;

        private CTFont _font;
        private CTFont _boldFont;

        public bool ShowLabels => _showLabels;

        public CTFont Font => _font;
        public CTFont BoldFont => _boldFont;

        public SituationalAwarenessRenderer(CGContext context, CGRect drawRect, AreaCoordinateConvertor coordinateConvertor, float scale, float zoomScale)
        {
            _context = context;
            _drawRect = drawRect;
            _coordinateConvertor = coordinateConvertor;
            _screenScale = scale;
            _zoomScale = zoomScale;

            // The label setting is read once per renderer, so a change takes effect on the next
            // drawing pass.
            _showLabels = SettingsManager.OrbatShowIds;

            // Font size falls as the absolute log of the zoom moves away from 0. For zoomScale =
            // 1, 36 - (0 - 0.5) * 4.6 = 38.3, which truncates to 38 and clamps to 36. For
            // zoomScale = e^3, 36 - 2.5 * 4.6 = 24.5, which gives 24.
            var fontSize = (int)(36 - (Math.Abs(Math.Log(_zoomScale)) - 0.5f) * 4.6);
            //lets be realistic about our font size
            fontSize = Math.Min(Math.Max(6, fontSize), 36);

            // A convertor Scale of 1 gives 1 + (-0.5) * 0.1 = 0.95, which clamps to 1.0; a Scale
            // of e^10 gives 1.95. The value always ends up between 1 and 2.
            _iconScale = (float)(1 + (Math.Abs(Math.Log(coordinateConvertor.Scale)) - 0.5f) * 0.1);
            _iconScale = Math.Min(Math.Max(1.0f, _iconScale), 2.0f);
           
            _font = FontCache.GetDefaultFont(fontSize);
            _boldFont = FontCache.GetDefaultBoldFont(fontSize);
        }

        // Performs translation and rotation to determine the rotation a line by translating a point ptStart to ptEnd
        private void DoTransform(CGContext ctx, CGPoint ptStart, CGPoint ptEnd)
        {
            // Moves the origin to ptStart and turns the x axis toward ptEnd. For x = -1 and y = 1,
            // theta = π + atan(-1) = 3π/4. When y = 0, a positive x gives 0 and any other x,
            // including 0, gives π.
            ctx.TranslateCTM(ptStart.X, ptStart.Y);
         
            var x = ptEnd.X - ptStart.X;
            var y = ptEnd.Y - ptStart.Y;

            float theta = 0.0f;

            if (y == 0)
            {
                if (Math.Sign(x) == 1)
                {
                    theta = 0;
                }
                else
                {
                    theta = (float)Math.PI;
                }
            }
            else if (x < 0)
            {
                theta = (float)Math.PI + (float)Math.Atan((float)(y / x));
            }
            else
            {
                theta = (float)Math.Atan((float)(y / x));
            }

            ctx.RotateCTM((nfloat)theta);
        }


        public void SetFillPattern(CGContext context, int id, OrbatColour colour, CGRect phase)
        {

            // Each pattern cell is 32 points scaled by the screen scale, so the tile density looks
            // the same on every display.
            CGRect patternCellSize = new CGRect(0, 0, 32 * _screenScale, 32 * _screenScale);

            // Any exception is swallowed, which leaves whatever fill colour space or pattern had
            // been set before the failure.
            try
            {
                using (var colorSpace = CGColorSpace.CreatePattern(null))
                {
                    context.SetFillColorSpace(colorSpace);

                    using (var pattern = new CGPattern(patternCellSize,
                                                           CGAffineTransform.MakeIdentity(),
                                                           patternCellSize.Width,
                                                           patternCellSize.Height,
                                                           CGPatternTiling.NoDistortion,
                                                           true,
                                                           (ctx) =>
                                                           {
                                                               // Core Graphics calls this callback to paint each
                                                               // cell, using AwesPatternRenderer for the given id
                                                               // and colour.
                                                               AwesPatternRenderer renderer = new AwesPatternRenderer(id);
                                                               renderer.Render(ctx, patternCellSize, colour);
                                                           }
                                                          ))
                    {
                        context.SetFillPattern(pattern, new nfloat[] { (nfloat)1f });
                        // Only the X and Y of phase are used, as the pattern offset; its size is
                        // ignored.
                        context.SetPatternPhase(new CGSize((float)phase.X, (float)phase.Y));
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Identical to SetFillPattern except that AwesPatternRenderer2 paints the cells.
        /// </summary>
        public void SetFillPattern2(CGContext context, int id, OrbatColour colour, CGRect phase)
        {

            CGRect patternCellSize = new CGRect(0, 0, 32 * _screenScale, 32 * _screenScale);

            try
            {
                using (var colorSpace = CGColorSpace.CreatePattern(null))
                {
                    context.SetFillColorSpace(colorSpace);

                    using (var pattern = new CGPattern(patternCellSize,
                                                           CGAffineTransform.MakeIdentity(),
                                                           patternCellSize.Width,
                                                           patternCellSize.Height,
                                                           CGPatternTiling.NoDistortion,
                                                           true,
                                                           (ctx) =>
                                                           {
                                                               AwesPatternRenderer2 renderer = new AwesPatternRenderer2(id);
                                                               renderer.Render(ctx, patternCellSize, colour);
                                                           }
                                                          ))
                    {
                        context.SetFillPattern(pattern, new nfloat[] { (nfloat)1f });
                        context.SetPatternPhase(new CGSize((float)phase.X, (float)phase.Y));
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Builds a pattern colour and installs it as the stroke colour rather than the fill,
        /// storing it in _colouredPatternColour. There is no catch here, so failures reach the
        /// caller.
        /// </summary>
        public void SetLinePattern(CGContext context, int id, OrbatColour colour, CGRect phase)
        {

            CGRect patternCellSize = new CGRect(0, 0, 32 * _screenScale, 32 * _screenScale);

            using (var pattern = new CGPattern(patternCellSize,
                                                   CGAffineTransform.MakeRotation((nfloat)0.7),
                                                   patternCellSize.Width,
                                                   patternCellSize.Height,
                                                   CGPatternTiling.NoDistortion,
                                                   true,
                                                   (ctx) =>
                                                   {
                                                       AwesPatternRenderer renderer = new AwesPatternRenderer(id);
                                                       renderer.Render(ctx, patternCellSize, colour);
                                                   }
                                                  ))
            {
                context.SetPatternPhase(new CGSize((float)phase.X, (float)phase.Y));

                using (var baseSpace = CGColorSpace.CreatePattern(null))
                {
                    _colouredPatternColour = new CGColor(baseSpace, pattern, new nfloat[] {(nfloat)1F});
                }
            }

            context.SetStrokeColor(_colouredPatternColour);
        }

        /// <summary>
        /// Return the bounds of the supplied list of points
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static CGRect GetBounds(List<CGPoint> points)
        {
            // For an empty list the bounds stay at their starting values, so the result has an
            // origin at float.MaxValue and a negative size.
            CGPoint min = new CGPoint(float.MaxValue, float.MaxValue);
            CGPoint max = new CGPoint(float.MinValue, float.MinValue);

            foreach (var pt in points)
            {
                if (pt.X < min.X)
                    min.X = pt.X;
                if (pt.X > max.X)
                    max.X = pt.X;
                if (pt.Y < min.Y)
                    min.Y = pt.Y;
                if (pt.Y > max.Y)
                    max.Y = pt.Y;
            }

            return new CGRect(min, new CGSize(max.X - min.X, max.Y - min.Y));
        }

        /// <summary>
        /// Return the world bounds, using this aspect ratio, from the mission base location
        /// </summary>
        /// <param name="loc"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public CGRect GetLocationBounds(Location loc, float width, float height)
        {
            // Projects half the height north and south and half the width east and west. The
            // result has X as the west longitude and Y as the north latitude, and its height,
            // south minus north, is negative when north lies above south.
            Distance halfHeight = new Distance(height / 2, DistanceUnit.Metres);
            Distance halfWidth  = new Distance(width / 2, DistanceUnit.Metres);

            float latNorth = (float)CalculationService.PointAtBearingFrom(loc, new Bearing(0, BearingUnit.Degrees), halfHeight).Latitude;
            float latSouth = (float)CalculationService.PointAtBearingFrom(loc, new Bearing(180, BearingUnit.Degrees), halfHeight).Latitude;
            float lonWest = (float)CalculationService.PointAtBearingFrom(loc, new Bearing(270, BearingUnit.Degrees), halfWidth).Longitude;
            float lonEast = (float)CalculationService.PointAtBearingFrom(loc, new Bearing(90, BearingUnit.Degrees), halfWidth).Longitude;

            return new CGRect(lonWest, latNorth, lonEast - lonWest, latSouth - latNorth);
        }


        public CGRect GetLocationBounds(Location loc, float radius)
        {
            // A radius r gives a square with sides of 2r.
            return GetLocationBounds(loc, radius*2, radius*2);
        }


        public CGRect ScreenRectfromWorldRect(CGRect worldRect)
        {
            // Top and Bottom are used as latitudes, and Left and Right are negated back into
            // longitudes. The origin comes from the Bottom/Right corner, and the size is the first
            // point minus the second.
            CGPoint p1 = (CGPoint) CoordinateConvertor.ToCanvasCoordinate(new Location(worldRect.Top, -worldRect.Left, 0));
            CGPoint p2 = (CGPoint)CoordinateConvertor.ToCanvasCoordinate(new Location(worldRect.Bottom, -worldRect.Right, 0));
            return new CGRect(p2, new CGSize(p1.X - p2.X, p1.Y - p2.Y));
        }


        /// <summary>
        /// Strokes the projected rect in red and a red 10-point circle at the origin. originLon is
        /// passed to Location as given, without the negation used elsewhere.
        /// </summary>
        public void DrawBoundingBox(CGRect rWorld, float originLat, float originLon)
        {
            CGRect rScreen = ScreenRectfromWorldRect(rWorld);

            _context.SetStrokeColor(1.0f, 0.0f, 0.0f, 0.9f);
            _context.SetLineWidth((float)2.0);
            _context.StrokeRect(rScreen);

            CGPoint p = (CGPoint)_coordinateConvertor.ToCanvasCoordinate(new Location(originLat, originLon, (float)0.0));

            var exRect = new CGRect(p.X - (float)5, p.Y - (float)5, (float)10.0, (float)10.0);

            _context.SetStrokeColor(1.0f, 0.0f, 0.0f, 0.9f);
            _context.SetLineWidth((float)2.0);
            _context.StrokeEllipseInRect(exRect);
        }

        /// <summary>
        /// Cache the symbols
        /// </summary>
        public static UIImage GetSymbolIcon(int id, int colour, float scale, bool doLookup)
        {
            // The key joins id and colour, for example "12#3".
            var key = string.Format("{0}#{1}", id, colour);

            UIImage icon = null;

            if (_iconDic.ContainsKey(key))
            {
                icon = _iconDic[key];
            }
            else
            {
                //fetch the symbol
                var symbol = OrbatManager.Instance.SymbolLibrary.GetSymbol(id, doLookup);

                if (symbol != null)
                {
                    // Symbol files are read from OrbatManager.OrbatFolder/symbols. A missing file
                    // is logged and nothing is cached, so every call retries; an unknown symbol
                    // returns null.
                    var fileName = System.IO.Path.Combine(OrbatManager.OrbatFolder, "symbols",  symbol.File);

                    if (File.Exists(fileName))
                    {
                        icon = UIImage.FromFile(fileName);
                        var orbatColour = OrbatManager.Instance.GetColour(colour);
                        // The image is colourised with the orbat colour first, and the drop shadow
                        // is added at the same scale.
                        icon = ImageUtilities.DropShadow(ImageUtilities.ColouriseImage(icon, orbatColour.R, orbatColour.G, orbatColour.B, scale), scale);

                        _iconDic.Add(key, icon);
                    }
                    else
                    {
                        System.Console.WriteLine("Failed to find {0}", fileName);
                    }
                }
            }

            return icon;
        }
            
        /// <summary>
        /// Draw direct fire events for all peers
        /// </summary>
        public void DrawDirectFireEvents(IList<TrackedPeerInfo> peers, Dictionary<int, CGPoint> locationDic)
        {
            // Direct fire is switched by the filter's IndirectFireFilter flag.
            if (!OrbatManager.Instance.Filter.IndirectFireFilter)
                return;

            var directFire = OrbatManager.Instance.SituationalData.GetDirectFireSnapshot();

            if (directFire.Count > 0)
            {              
                // Line width 4 applies to every shot line and arrowhead drawn below.
                _context.SetLineWidth(4f);

                for (int i = 0; i < peers.Count; i++)
                {
                    // Peers whose Tag is not an OrbatPlayer are skipped.
                    OrbatPlayer player = peers[i].Tag as OrbatPlayer;

                    if (player == null || player.Filtered)
                        continue;

                    // Every peer is checked against every event, so the work grows with peers ×
                    // events.
                    foreach (var element in directFire.ToList())
                    {
                        if (element.ShooterId == peers[i].Id)
                        {
                            var target = OrbatManager.Instance.GetPlayer((int)element.TargetId);

                            if (target == null || target.Filtered)
                                continue;

                            // locationDic holds canvas points keyed by player id; a shot is drawn
                            // only when both the shooter's and the target's points are present.
                            if (!locationDic.ContainsKey((int)element.ShooterId) || !locationDic.ContainsKey((int)element.TargetId))
                                continue;

                            var shooter = locationDic[(int)element.ShooterId];

                            var targetP = locationDic[(int)element.TargetId];

                            var colour = OrbatManager.Instance.GetColour(player.Colour);
                            _context.SetStrokeColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, (nfloat)0.8f);

                            // A shot is drawn when either end lies inside the visible rect, so
                            // lines entering the view from outside still appear.
                            if (this._drawRect.Contains(shooter) || this._drawRect.Contains(targetP))
                            {
                                // ShotFired events draw solid; every other event type uses a
                                // 10-on/10-off dash with phase 1.
                                if (element.EventType == (int)EDirectFireEventType.ShotFired)
                                {
                                    //non direct fire
                                    _context.SetLineDash(0f, null);
                                }
                                else
                                {
                                    //direct fire
                                    _context.SetLineDash(1f, new nfloat[] { 10, 10 });
                                }

                                _context.MoveTo(shooter.X, shooter.Y);
                                _context.AddLineToPoint(targetP.X, targetP.Y);
                                _context.StrokePath();

                                // The dash is cleared before the arrowhead fill, so later strokes
                                // do not inherit it.
                                _context.SetLineDash(0f, null);

                                _context.SetFillColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, (nfloat)0.8f);

                                _context.SaveState();

                                try
                                {
                                    // The origin is set at the target with the x axis pointing
                                    // back toward the shooter. The points (10,-10), (0,0) and
                                    // (10,10) therefore put the arrow's tip on the target with its
                                    // wings toward the shooter.
                                    DoTransform(_context, targetP, shooter);

                                    _context.MoveTo(10, -10);
                                    _context.AddLineToPoint(0, 0);
                                    _context.AddLineToPoint(10, 10);
                                    _context.FillPath();
                                }
                                finally
                                {
                                    _context.RestoreState();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hands off to IndirectFireRenderer.Draw, which reads its elements from OrbatManager's
        /// situational data.
        /// </summary>
        public void DrawIndirectFire(List<IndirectFireElement> elements)
        {
            IndirectFireRenderer.Draw(this);
        }

        public void DrawObstacles()
        {
            ObstacleRenderer.DrawObstacles(this);
        }

        public void DrawNbcMissions()
        {
            NbcRenderer.DrawNbcMissions(this);
        }

        /// <summary>
        /// Older NBC drawing path, guarded by the NbcFilter flag. It draws only visible missions,
        /// each between a SaveState/RestoreState pair.
        /// </summary>
        [Obsolete]
        public void DrawNbcMissions(List<NbcMission> missions)
        {
            if (!OrbatManager.Instance.Filter.NbcFilter)
                return;

            foreach (var nbc in missions.ToList())
            {
                if (nbc.Visible)
                {
                    // Longitude is negated to match the world-rect convention.
                    Location locCentre = new Location(nbc.Lat, -nbc.Lon, (float)0.0);

                    var colour = OrbatManager.Instance.GetColour(nbc.Colour);

                    _context.SaveState();
                    try
                    {
                        DrawItem(nbc, locCentre, colour);
                    }
                    finally
                    {
                        _context.RestoreState();
                    }
                }
            }
        }

        /// <summary>
        /// Projects the vertices once to get screen bounds for culling, then projects them again
        /// while building the path.
        /// </summary>
        void DrawItem(NbcMission nbc, Location locCentre, OrbatColour colour)
        {
            var points = new List<CGPoint>();

            foreach (var v in nbc.Verticies)
            {
                points.Add((CGPoint)_coordinateConvertor.ToCanvasCoordinate(new Location(v.Lat, -v.Lon, (float)0.0)));
            }

            CGRect bounds = GetBounds(points);

            if (_drawRect.IntersectsWith(bounds))
            {
                CGPoint p = (CGPoint)_coordinateConvertor.ToCanvasCoordinate(locCentre);

                _context.SetFillColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, (nfloat)0.4f);
                _context.SetStrokeColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, (nfloat)0.9f);
                _context.SetLineWidth((nfloat)3f);

                using (CGPath path = new CGPath())
                {
                    bool first = true;
                    CGPoint p0 = CGPoint.Empty;

                    foreach (var point in nbc.Verticies)
                    {
                        CGPoint nextPoint = (CGPoint)_coordinateConvertor.ToCanvasCoordinate(new Location(point.Lat, -point.Lon, (float)0.0));

                        if (first)
                        {
                            first = false;
                            // The first vertex gets a MoveTo followed by a zero-length line to the
                            // same point. The final line back to p0 closes the polygon.
                            path.MoveToPoint(nextPoint.X, nextPoint.Y);
                            p0 = nextPoint;
                        }

                        path.AddLineToPoint(nextPoint.X, nextPoint.Y);
                    }

                    path.AddLineToPoint(p0.X, p0.Y);

                    _context.AddPath(path);
                    // FillPath consumes the current path, so the same CGPath is added a second
                    // time for the stroke.
                    _context.FillPath();

                    // Incoming missions get a dashed outline; every other status draws solid.
                    if (nbc.Status == (int)ENbcStatus.Incoming)
                        _context.SetLineDash(0f, new nfloat[] { 10, 10 });
                    else
                        _context.SetLineDash(0f, null);

                    _context.AddPath(path);
                    _context.StrokePath();

                    _context.SetLineDash(0f, null);

                    //centre location
                    {
                        // The centre crosshair reaches 20 points on each side of the mission's
                        // centre.
                        int size = 20;
                        _context.MoveTo(p.X - (nfloat)size, p.Y);
                        _context.AddLineToPoint(p.X + (nfloat)size, p.Y);

                        _context.MoveTo(p.X, p.Y - (nfloat)size);
                        _context.AddLineToPoint(p.X, p.Y + (nfloat)size);

                        _context.StrokePath();
                    }
                }


                // The label shows CloudId, offset 10 points right of and above the centre.
                if (_showLabels)
                    CoreGraphicsHelper.DrawString(_context, _font, new CGColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B), new CGPoint(p.X + 10, p.Y - 10), nbc.CloudId.ToString());
            }
        }

        /// <summary>
        /// Hands off to ControlMeasureRenderer.DrawControlMeasures, which is given only this
        /// renderer.
        /// </summary>
        public void DrawControlMeasures(List<ControlMeasure> measures)
        {
            ControlMeasureRenderer.DrawControlMeasures(this);
        }
    }
}
