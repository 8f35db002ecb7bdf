/*
 * Reads an SVG file from the image directory and turns its path, polygon, circle and ellipse
 * elements into ISvgShape objects with a fill, an outline and a pen width. GetShapes walks the XML
 * with a forward-only reader. For each element, StyleHelper picks a style from a style element, an
 * inline style, a class or presentation attributes, and the svg element's width and height set an
 * offset that centres the drawing. Path data goes through ParsePath, which cuts it at command
 * letters and hands each command and its values to DoStuff. DoStuff drives a PathShape that
 * flattens lines and curves into a list of points. Paths and polygons become polygons moved by the
 * offset, while circles and ellipses become two-corner bounding boxes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using System.Drawing;
using System.IO;
using System.Xml;

using Garvelin.Common;

using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;


namespace PRITEDEX.Freedom.DataAccess
{
    /// <summary>
    /// GetShapes keeps its working state in locals, a new StyleHelper and new PathShapes, so one
    /// call's styles and points do not carry over into the next call.
    /// </summary>
    public class SvgMapper
    {
        #region ' Fields '

        private static readonly object _lock = new object();
        private static volatile SvgMapper _instance;
        private PointF _lastBezierControl = PointF.Empty;

        #endregion 

        #region ' Properties '

        public static SvgMapper Instance
        {
            get
            {
                if (_instance == null)
                {
                    // By using this pattern of a lock block surrounded by a null check
                    // we can achieve thread safety without taking the performance hit 
                    // of locking the object every time we call this method.
                    lock( _lock )
                    {
                        if (_instance == null)
                        {
                            _instance = new SvgMapper();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        #region ' Constructor '

        private SvgMapper()
        {

        }

        #endregion

        #region ' Mappings '

        /// <summary>
        /// A value type, so each lookup hands back a copy the caller can change without touching
        /// the stored style.
        /// </summary>
        private struct Style
        {
            public Color Fill;
            public Color Outline;
            public int PenWidth;

            /// <summary>
            /// The result whenever no source sets a value: transparent fill and outline and a pen
            /// width of -1, which are passed on to the shape as they are.
            /// </summary>
            public static Style Empty
            {
                get 
                {
                    var style = new Style();
                    style.Fill = Color.Transparent;
                    style.Outline = Color.Transparent;
                    style.PenWidth = -1;
                    return style;
                }
            }
        }

        private class StyleHelper
        {
            /// <summary>
            /// Maps a class name to a Style, filled from style elements met earlier in the same
            /// document.
            /// </summary>
            private Hashtable _styles = new Hashtable();

            /// <summary>
            /// An unknown class name gets an empty style stored under it, so the lookup never
            /// fails. A class defined by a later style element overwrites that entry but does not
            /// change shapes already read.
            /// </summary>
            public Style this[string className]
            {
                get
                {
                    if (!_styles.ContainsKey(className))
                    {
                        _styles[className] = Style.Empty;
                    }

                    return (Style)_styles[className];
                }
            }

            /// <summary>
            /// Splitting on both ';' and ':' yields names and values in turn, so
            /// "fill:red;stroke-width:1.6" sets the fill to red and the pen width to 2. Names are
            /// compared as they stand, unknown ones are skipped, and colours go through
            /// ColorSupport.StringToColor.
            /// </summary>
            private Style ProcessStyleString(string style)
            {
                var result = Style.Empty;

                string[] dataValues = style.Split(new char[] { ';', ':' });
                for (int i = 0; i < dataValues.Length; i += 2)
                {
                    switch (dataValues[i])
                    {
                        case "fill":
                            result.Fill = PRITEDEX.Freedom.Domain.ColorSupport.StringToColor(dataValues[i + 1]);
                            break;
                        case "stroke":
                            result.Outline = PRITEDEX.Freedom.Domain.ColorSupport.StringToColor(dataValues[i + 1]);
                            break;
                        case "stroke-width":
                            // Parsed with the invariant culture, so the decimal mark is always
                            // '.', then rounded to a whole pen width. Math.Round sends halves to
                            // the even number, so 2.5 gives 2.
                            result.PenWidth = (int)Math.Round(double.Parse(dataValues[i + 1], CultureInfo.InvariantCulture));
                            break;
                    }
                }

                return result;
            }

            /// <summary>
            /// The first source found decides the style: a style element, then a style attribute,
            /// then a class attribute, then the fill, stroke and stroke-width attributes. An
            /// element with a style attribute therefore ignores its class and its presentation
            /// attributes.
            /// </summary>
            public Style GetStyle(XmlReader reader)
            {
                reader.MoveToElement();
                if (reader.Name == "style")
                {
                    // The contents of a style element alternate between a selector and its body
                    // once split on braces. Substring(1) drops the leading '.', so ".a{fill:red}"
                    // stores class "a". The element itself draws nothing, so an empty style is
                    // returned. The reader is left on its end tag, so the caller's next read
                    // reaches the element after it.
                    var dataValues = reader.ReadString().Split(new char[] { '{', '}' });

                    string className = null;
                    for (int i = 0; i < dataValues.Length; i++)
                    {
                        dataValues[i] = dataValues[i].Trim();
                        if (dataValues[i].Length > 0)
                        {
                            if (i % 2 == 0)
                            {
                                className = dataValues[i].Substring(1);
                            }
                            else
                            {
                                // Each body is stored under the selector read just before it, and
                                // a later rule for the same class replaces the earlier one.
                                _styles[className] = ProcessStyleString(dataValues[i]);
                            }
                        }
                    }

                    return Style.Empty;
                }

                if (reader.MoveToAttribute("style"))
                {
                    return ProcessStyleString(reader.Value);
                }

                if (reader.MoveToAttribute("class"))
                {
                    return this[reader.Value];
                }

                // Each presentation attribute replaces only its own part of the empty style, so an
                // element with only fill keeps a transparent outline and a pen width of -1.
                var imageStyle = Style.Empty;
                if (reader.MoveToAttribute("fill"))
                {
                    imageStyle.Fill = PRITEDEX.Freedom.Domain.ColorSupport.StringToColor(reader.Value);
                }
                if (reader.MoveToAttribute("stroke"))
                {
                    imageStyle.Outline = PRITEDEX.Freedom.Domain.ColorSupport.StringToColor(reader.Value);
                }
                if (reader.MoveToAttribute("stroke-width"))
                {
                    imageStyle.PenWidth = (int)Math.Round(double.Parse(reader.Value, CultureInfo.InvariantCulture));
                }

                return imageStyle;
            }
        }

        #endregion

        #region ' Public Members '

        /// <summary>
        /// The path argument is a name relative to the image directory, without extension, so
        /// "logo" becomes ImageDirectory\logo.svg. A missing file is logged and an empty list is
        /// returned. A read or parse error is logged, and the shapes gathered before it are
        /// returned.
        /// </summary>
        public IList<ISvgShape> GetShapes(string path)
        {
            // Determine full path
            path = string.Format("{0}\\{1}.svg", SystemSettings.Current.ImageDirectory, path);

            // Initialize a shape attributes
            List<ISvgShape> shapes = new List<ISvgShape>();

            // Does it exist?
            if (!File.Exists(path))
            {
                Logging.Instance.LogError(string.Format("Cannot find file: {0}", path));
                return shapes;
            }

            try
            {
                var styleHelper = new StyleHelper();

                // Added to every output point. It starts at zero, and only svg elements change it.
                PointF offset = PointF.Empty;
                using (XmlReader reader = XmlReader.Create(path))
                {
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element: // The node is an element
                                // Called for every element, including ones that draw nothing,
                                // because a style element must be read here to fill the class
                                // table before later elements use it.
                                var currentStyle = styleHelper.GetStyle( reader );

                                // Move to the element context so we can read the attributes
                                reader.MoveToElement();

                                // Start off the centered values
                                float centerX = 0, centerY = 0, radiusX = 0, radiusY = 0;

                                // Process
                                switch (reader.Name)
                                {
                                    case "svg":
                                        // Both ends of the value are trimmed of 'p' and 'x', so
                                        // "200px" reads as 200. With a width of 200 and a height
                                        // of 100 the offset becomes (-100, -50), which centres the
                                        // shapes on the image. The offset is subtracted, so a
                                        // nested svg element moves it further. A width or height
                                        // that is missing or no number, such as "100%", leaves
                                        // its part of the offset as it is.
                                        if (reader.MoveToAttribute("width") && float.TryParse(reader.Value.Trim(new char[] { 'p', 'x' }), NumberStyles.Float, CultureInfo.InvariantCulture, out float width))
                                        {
                                            offset.X -= width / 2.0f;
                                        }
                                        if (reader.MoveToAttribute("height") && float.TryParse(reader.Value.Trim(new char[] { 'p', 'x' }), NumberStyles.Float, CultureInfo.InvariantCulture, out float height))
                                        {
                                            offset.Y -= height / 2.0f;
                                        }
                                        break;

                                    case "path": // This is where the real data is
                                        // A path without a d attribute adds no shape.
                                        if (!reader.MoveToAttribute("d")) break;

                                        // Paths can hold multiple shapes (separated by Z)
                                        // Split on the Z
                                        var shapeList = reader.Value.Split(new char[] { 'Z', 'z' });
                                        // Each piece between Z or z becomes its own polygon, so
                                        // "M0 0L10 0L10 10Z M20 20L30 20L30 30Z" gives two shapes.
                                        // The split consumes the closing letters, so ParsePath
                                        // never sees them.
                                        for (int i = 0; i < shapeList.Length; i++)
                                        {
                                            // Make sure this one has data
                                            shapeList[i] = shapeList[i].Trim();
                                            // Blank pieces, such as the text after a final Z, give
                                            // no shape.
                                            if (shapeList[i].Length == 0) continue;

                                            // Add this shape
                                            shapes.Add(DomainFactory.SvgShape(
                                                currentStyle.Fill,
                                                currentStyle.Outline,
                                                currentStyle.PenWidth,
                                                Translate(
                                                    ParsePath(shapeList[i]),
                                                    offset
                                                ),
                                                SvgShapeType.Polygon
                                            ));

                                            // Only the first shape in a path has style attributes
                                            currentStyle = Style.Empty;
                                            // Later pieces of the same path get a white fill, a
                                            // transparent outline and a pen width of -1, whatever
                                            // the path's own style.
                                            currentStyle.Fill = Color.White;
                                        }
                                        break;

                                    case "polygon":
                                        if (!reader.MoveToAttribute("points")) break;

                                        // The points list has no command letter, so "L" is put in
                                        // front to read every pair as a line. "10,10 20,10 20,20"
                                        // gives three points, and the first is added as it is
                                        // because the shape is still empty.
                                        shapes.Add(DomainFactory.SvgShape(
                                            currentStyle.Fill,
                                            currentStyle.Outline,
                                            currentStyle.PenWidth,
                                            Translate(
                                                ParsePath("L" + reader.Value),
                                                offset
                                            ),
                                            SvgShapeType.Polygon
                                        ));
                                        break;

                                    case "circle":
                                        // Attributes missing from the element stay 0, because the
                                        // centre and radii are reset for each element. With offset
                                        // (-100, -50), cx 50, cy 40 and r 10, the box runs from
                                        // (-60, -20) to (-40, 0).
                                        if (reader.MoveToAttribute("cx"))
                                        {
                                            centerX = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture) + offset.X;
                                        }
                                        if (reader.MoveToAttribute("cy"))
                                        {
                                            centerY = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture) + offset.Y;
                                        }
                                        if (reader.MoveToAttribute("r"))
                                        {
                                            radiusX = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                                        }
                                        // The circle is passed as the two corners of its bounding
                                        // box with the Ellipse type, not as outline points, and
                                        // the offset has already been added to its centre.
                                        shapes.Add(DomainFactory.SvgShape(
                                            currentStyle.Fill,
                                            currentStyle.Outline,
                                            currentStyle.PenWidth,
                                            new PointF[2] {
                                                new PointF(centerX - radiusX, centerY - radiusX),
                                                new PointF(centerX + radiusX, centerY + radiusX)
                                            }, 
                                            SvgShapeType.Ellipse
                                        ));
                                        break;

                                    case "ellipse":
                                        // Works like the circle case but with separate radii, so
                                        // rx 20 and ry 5 around (0, 0) give corners (-20, -5) and
                                        // (20, 5).
                                        if (reader.MoveToAttribute("cx"))
                                        {
                                            centerX = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture) + offset.X;
                                        }
                                        if (reader.MoveToAttribute("cy"))
                                        {
                                            centerY = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture) + offset.Y;
                                        }
                                        if (reader.MoveToAttribute("rx"))
                                        {
                                            radiusX = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                                        }
                                        if (reader.MoveToAttribute("ry"))
                                        {
                                            radiusY = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                                        }
                                        shapes.Add(DomainFactory.SvgShape(
                                            currentStyle.Fill,
                                            currentStyle.Outline,
                                            currentStyle.PenWidth,
                                            new PointF[2] {
                                                new PointF(centerX - radiusX, centerY - radiusY),
                                                new PointF(centerX + radiusX, centerY + radiusY)
                                            }, 
                                            SvgShapeType.Ellipse
                                        ));
                                        break;
                                }

                                reader.MoveToAttribute("transform");
                                break;

                            // Only element nodes produce shapes; text and end tags are passed
                            // over.
                            case XmlNodeType.Text:
                                break;

                            case XmlNodeType.EndElement:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("SVG read error...", ex);
            }
            return shapes;
        }

        /// <summary>
        /// Shifts each point by the translation in place and returns the same array, so the
        /// caller's array is changed too.
        /// </summary>
        private PointF[] Translate(PointF[] points, PointF translation)
        {
            for (int i = 0; i < points.Length; i++)
            {
                points[i].X += translation.X;
                points[i].Y += translation.Y;
            }
            return points;
        }

        /// <summary>
        /// Applies one path command and its values to the shape
        /// </summary>
        /// <param name="points">The shape being built.</param>
        /// <param name="code">The path command.</param>
        /// <param name="chunk">The values following the command.</param>
        private void DoStuff(PathShape points, char code, string chunk)
        {
            // Putting a space before each '-' splits numbers written together, so "10-5,3" becomes
            // 10, -5 and 3.
            string[] dataValues = chunk.Trim().Replace("-", " -").Split( new char[] { ' ', ',' } );

            int valIndex = 0;

            // Moves the non-empty pieces to the front, so runs of spaces, or a comma followed by a
            // space, leave no empty values. numValues counts the pieces that remain.
            for (int j = 0; j < dataValues.Length; j++)
            {
                if (dataValues[j].Length > 0) dataValues[valIndex++] = dataValues[j];
            }

            int numValues = valIndex;
            valIndex = 0;

            try
            {
                // The command repeats while values remain, so "L10 10 20 20" adds two line points.
                // Each case takes its own number of values from valIndex.
                while (valIndex < numValues)
                {
                    switch (code)
                    {
                        case 'M':
                        case 'm':
                            // Starts a new point list and drops the points gathered so far in this
                            // piece. A relative m is first measured from the last point before the
                            // list is cleared.
                            points.Start(new PointF(
                                Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture),
                                Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture)
                            ), code == 'm');
                            // The pairs after the first are lines to each point in turn.
                            code = code == 'm' ? 'l' : 'L';
                            break;

                        case 'L':
                        case 'l':
                            points.LineTo(new PointF(
                                Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture),
                                Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture)
                            ), code == 'l');
                            break;

                        case 'A':
                        case 'a':
                            // The radii, the rotation and the two flags come before the end point.
                            valIndex += 5;
                            points.AbsoluteCurve(new PointF(
                                Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture),
                                Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture)
                            ), code == 'a');
                            break;

                        case 'C':
                        case 'c':
                            // Takes two control points and the end point, six values in all.
                            points.BezierCurve(
                                new PointF(Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture), Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture)),
                                new PointF(Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture), Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture)),
                                new PointF(Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture), Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture)),
                                code == 'c'
                            );
                            break;
                        case 'S':
                        case 's':
                            // Takes the second control point and the end point. PathShape derives
                            // the first control point.
                            points.BezierCurve(
                                new PointF(Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture), Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture)),
                                new PointF(Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture), Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture)),
                                code == 's'
                            );
                            break;

                        case 'Z':
                        case 'z':
                            points.Finish();
                            break;

                        case 'Q':
                        case 'q':
                            points.QuadraticBezierCurve(
                                new PointF(Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture), Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture)),
                                new PointF(Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture), Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture)),
                                code == 'q'
                            );
                            break;
                        case 'T':
                        case 't':
                            points.QuadraticBezierCurve(
                                new PointF(Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture), Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture)),
                                code == 't'
                            );
                            break;

                        case 'H':
                        case 'h':
                            // H and V take one value each and keep the other coordinate of the
                            // current point.
                            points.HLineTo(
                                Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture),
                                code == 'h'
                            );
                            break;

                        case 'V':
                        case 'v':
                            points.VLineTo(
                                Convert.ToSingle(dataValues[valIndex++], CultureInfo.InvariantCulture),
                                code == 'v'
                            );
                            break;

                        default:
                            // An unknown command letter ends the chunk without reading its values.
                            return;
                    }
                }
            }
            catch(Exception ex)
            {
                // A missing or unreadable number stops the rest of this chunk, but points added
                // before it stay in the shape.
                Logging.Instance.LogError("Error", ex);
            }
        }

        /// <summary>
        /// The point list built for one path piece, where curves are flattened into points. Each
        /// pair of fields holds the last control point of one curve kind together with a point
        /// count.
        /// </summary>
        private class PathShape : List<PointF>
        {
            private PointF _lastBezierPoint = PointF.Empty;
            /// <summary>
            /// Equals Count right after a cubic curve. If any point has been added since, S no
            /// longer treats the previous command as a cubic curve.
            /// </summary>
            private int _lastBezierLength = -1;

            private PointF _lastQuadBezierPoint = PointF.Empty;
            private int _lastQuadBezierLength = -1;

            private PointF MakeRelative(PointF point)
            {
                // On an empty shape the point is taken from (0,0), so it is returned as it is.
                // MakeRelative(PointF.Empty) gives the last point.
                if (Count == 0) return point;
                return new PointF(point.X + this[Count - 1].X, point.Y + this[Count - 1].Y);
            }

            public void Start(PointF point, bool relative)
            {
                if (relative) point = MakeRelative(point);

                // Clear comes after MakeRelative, which needs the old last point.
                Clear();
                Add(point);
            }

            public void Finish()
            {
            }

            public void LineTo(PointF point, bool relative)
            {
                if (relative) point = MakeRelative(point);

                Add(point);
            }

            public void HLineTo(float newX, bool relative)
            {
                // MakeRelative(PointF.Empty) gives the current point, or (0,0) on an empty shape,
                // and only X changes. From (5, 8), h 3 adds (8, 8) and H 3 adds (3, 8).
                PointF point = MakeRelative(PointF.Empty);

                if (relative)
                {
                    point.X += newX;
                }
                else
                {
                    point.X = newX;
                }

                Add(point);
            }

            public void VLineTo(float newY, bool relative)
            {
                // Only Y changes, so from (5, 8), v 2 adds (5, 10) and V 2 adds (5, 2).
                PointF point = MakeRelative(PointF.Empty);

                if (relative)
                {
                    point.Y += newY;
                }
                else
                {
                    point.Y = newY;
                }

                Add(point);
            }

            public void BezierCurve(PointF control1, PointF control2, PointF end, bool relative)
            {
                // The start is the current point, read before anything is added.
                PointF start = MakeRelative(PointF.Empty);

                if (relative)
                {
                    control1 = MakeRelative(control1);
                    control2 = MakeRelative(control2);
                    end = MakeRelative(end);
                }

                /* determine number of segments by total length of control points from end-to-end
                 * minor adjustment(s) by trial-and-error; however, good values nonetheless
                 */
                float numSeg = 0.0f;
                // These two steps add |dx| + |dy| between start and end to numSeg. From (0, 0) to
                // (30, 15) the sum is 45, and dividing by 3 gives 15 segments.
                if (start.X > end.X)
                {
                    numSeg -= end.X - start.X;
                }
                else
                {
                    numSeg -= start.X - end.X;
                }

                if (start.Y > end.Y)
                {
                    numSeg -= end.Y - start.Y;
                }
                else
                {
                    numSeg -= start.Y - end.Y;
                }

                numSeg /= 3.0f;

                // convert numSeg to an integer
                numSeg = (int)numSeg;

                // At least two segments are used, so a curve whose ends are close still gets its
                // middle point at t = 0.5.
                if (numSeg < 2.0f) numSeg = 2.0f;

                // dT is the change of time between one computed point and the next
                float dT = 1.0f / (float)numSeg;

                // Adds points for t strictly between 0 and 1, rounded to whole numbers by
                // Convert.ToInt32. The start is already in the list, and the exact end is added
                // afterwards. With 15 segments this gives about 14 middle points.
                for (float t = dT; t < 1.0f; t += dT)
                {
                    float u = 1.0f - t;
                    // Cubic Bernstein weights, which sum to 1 for every t.
                    float w1 = u * u * u;
                    float w2 = 3.0f * t * u * u;
                    float w3 = 3.0f * t * t * u;
                    float w4 = t * t * t;

                    float x = w1 * start.X + w2 * control1.X + w3 * control2.X + w4 * end.X;
                    float y = w1 * start.Y + w2 * control1.Y + w3 * control2.Y + w4 * end.Y;

                    Add(new PointF(Convert.ToInt32(x), Convert.ToInt32(y)));
                }

                Add(end);

                // Saved after all the points are added, so an S command straight afterwards finds
                // _lastBezierLength equal to Count.
                _lastBezierPoint = control2;
                _lastBezierLength = Count;
            }

            /// <summary>
            /// Relative values are made absolute first, and the result goes through the
            /// four-argument form with relative false so nothing is shifted twice. For example,
            /// current point (10, 0) after a curve whose second control point was (5, 0) gives a
            /// first control point of (15, 0).
            /// </summary>
            public void BezierCurve(PointF control2, PointF end, bool relative)
            {
                if (relative)
                {
                    control2 = MakeRelative(control2);
                    end = MakeRelative(end);
                }

                // When the previous command was not a cubic curve, the first control point falls
                // back to the current point.
                if (_lastBezierLength != Count)
                {
                    _lastBezierPoint = MakeRelative(PointF.Empty);
                }

                PointF control1 = _lastBezierPoint;

                PointF start = MakeRelative(PointF.Empty);
                // The previous curve's second control point, reflected about the current point.
                control1 = new PointF(
                    start.X + (start.X - control1.X),
                    start.Y + (start.Y - control1.Y)
                );

                BezierCurve(control1, control2, end, false);
            }

            /// <summary>
            /// The control point is only stored. No points along the curve are added, only the end
            /// point.
            /// </summary>
            public void QuadraticBezierCurve(PointF control1, PointF end, bool relative)
            {
                if (relative)
                {
                    control1 = MakeRelative(control1);
                    end = MakeRelative(end);
                }

                _lastQuadBezierPoint = control1;
                _lastQuadBezierLength = Count;
                Add(end);
            }

            public void QuadraticBezierCurve(PointF end, bool relative)
            {
                if (relative)
                {
                    end = MakeRelative(end);
                }
                if (_lastQuadBezierLength != Count)
                {
                    _lastQuadBezierPoint = MakeRelative(PointF.Empty);
                }

                PointF control1 = _lastQuadBezierPoint;

                PointF start = MakeRelative(PointF.Empty);
                control1 = new PointF(
                    start.X + (control1.X - start.X),
                    start.Y + (control1.Y - start.Y)
                );

                QuadraticBezierCurve(control1, end, false);
            }

            public void AbsoluteCurve(PointF end, bool relative)
            {
                if (relative) end = MakeRelative(end);

                // Only the arc's end point is used, and it is added. No points are interpolated
                // along the arc.
                Add(end);
            }
        }

        /// <summary>
        /// Cuts the data at each command letter and sends the text between one letter and the next
        /// to DoStuff with that letter, so "M10 20L30 40" gives M with "10 20", then L with "30
        /// 40". The last command's text is sent after the loop.
        /// </summary>
        private PointF[] ParsePath(string pathData)
        {
            var points = new PathShape();

            int i = 0;
            char code = 'M';
            for (int j = 0; j < pathData.Length; j++)
            {
                switch (pathData[j])
                {
                    case 'M':
                    case 'm':
                    case 'L':
                    case 'l':
                    case 'A':
                    case 'a':
                    case 'C':
                    case 'c':
                    case 'S':
                    case 's':
                    case 'Q':
                    case 'q':
                    case 'T':
                    case 't':
                    case 'H':
                    case 'h':
                    case 'V':
                    case 'v':
                    case 'Z':
                    case 'z':
                        // At least one character must lie between the two letters, so a letter
                        // that directly follows another sends nothing for the first one.
                        if (i < j - 1)
                        {
                            DoStuff(points, code, pathData.Substring(i + 1, j - i - 1));
                        }
                        i = j;
                        code = pathData[j];
                        break;
                }
            }

            // Sends the text after the last letter. A trailing letter with nothing after it sends
            // nothing.
            if (i < pathData.Length - 1)
            {
                DoStuff(points, code, pathData.Substring(i + 1, pathData.Length - i - 1));
            }

            // Copies the points out of the PathShape. A piece with no readable values gives an
            // empty array.
            return points.ToArray();
        }

        #endregion

    }
}
