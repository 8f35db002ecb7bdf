/*
 * Turns the free text of a NOTAM into an ordered array of locations that outline its area.
 * GetNotamPrimitives reads the text into a list of shape primitives: danger-area references, arcs,
 * point collections or a thick route. GetNotamShape then asks each primitive in turn to append its
 * locations to one shared list, so an arc that starts at the current last point depends on the
 * primitives before it. The _closeShape field is reset by GetNotamShape and set while the
 * primitives are built, so it only has meaning inside that call. Reading stops at the first
 * strategy that gives a result: a bounded or defined area, then a thick route, then bare
 * coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Garvelin.Components.Common;

namespace Garvelin.Components.Notams.NotamParserV2
{

    public class NotamParserV2 : INotamShapeParser
    {
        private NotamShapeExtractor _extractor;
        private Boolean _closeShape;
        private Func<string, List<Location>> _dangerAreaShapeGetter;
        Regex _dangerAreaNameRegex = new Regex(@"DANGER\s+AREA", RegexOptions.Compiled);
        Regex _dangerAreaIdRegex = new Regex(@"\s+\(?([A-Za-z]{0,2}\s*-*D\s*\d{1,4}[A-Za-z]?)\)?[\s|,]?", RegexOptions.Compiled);
        /// <summary>
        /// Group 1 holds the keyword. A prefix such as DE or DE- stops it starting with ACT, and
        /// GetNotamPrimitives uses that to set reverseCoOs.
        /// </summary>
        Regex _DangerAreaActivationRegex = new Regex(@"((?:DE-?\s?)?ACT(IVATED)?),?\s+", RegexOptions.Compiled);

        /// <summary>
        /// Group 1 starts after BOUNDED BY or DEFINED AS, at the first six-digit coordinate with N
        /// or S or at a CLOCKWISE ARC OF phrase. Because of Singleline, it then runs to the end of
        /// the text, so any trailing non-shape text is included.
        /// </summary>
        Regex _boundedAreaRegex = new Regex(@"AREA:?\s+(?:(?:BOUND(?:ED)*\s+(?:SUCCESSIVELY\s+)?BY)|(?:DEFINED\s+AS)).*?((\d{6}.?\d*[NS].*)|((?:ANTI-?)?CLOCKWISE\s+ARC\s+OF.*))", RegexOptions.Compiled | RegexOptions.Singleline);
        Regex _boundedByRegex = new Regex(@"BOUND(?:ED)*\s+BY", RegexOptions.Compiled | RegexOptions.Singleline);

        Regex _pointOfOriginRegex = new Regex(@" TO POINT OF ORIGIN", RegexOptions.Compiled | RegexOptions.Singleline);

        public NotamParserV2(Func<String, List<Location>> dangerAreaShapeGetter)
        {
            _dangerAreaShapeGetter = dangerAreaShapeGetter;
            _extractor = new NotamShapeExtractor();
        }

        public Location[] GetNotamShape(string notamText)
        {
            _closeShape = false;

            var primitives = GetNotamPrimitives(notamText);
            var locations = new List<Location>();
            if (primitives != null)
            {
                foreach (var p in primitives)
                {
                    p.AddLocations(locations);
                }

                // Closing compares the two ends with a tolerance of 1e-8 degrees, so an outline
                // whose last point already equals its first within that margin gets no duplicate.
                if (_closeShape && locations.Count > 0)
                {
                    if (!locations[0].IsLatLonEqualTo(locations.Last(), 0.00000001)) // tried == first but doesn't work
                    {
                        locations.Add(locations[0]);
                    }
                }
                // An empty list gives null rather than an empty array, even when primitives exist
                // but add nothing.
                if (locations.Count > 0)
                    return locations.ToArray();
            }
            return null;
        }

        List<NotamShapePrimative> GetNotamPrimitives(string notamText)
        {
            var primitives = new List<NotamShapePrimative>();

            var isDangerArea = false;
            var hasDangerShapeId = false;
            Boolean reverseCoOs = false;

            if (_dangerAreaNameRegex.Match(notamText).Success)
            {
                isDangerArea = true;
                var activation = _DangerAreaActivationRegex.Match(notamText);
                // Only a match whose keyword does not start with ACT, such as DEACT, sets the
                // flag. With no activation keyword at all, the flag stays false.
                if (activation.Success && !activation.Groups[1].Value.StartsWith("ACT"))
                    reverseCoOs = true;
                var dangerShapeIds = _dangerAreaIdRegex.Matches(notamText);
                if (dangerShapeIds.Count > 0)
                {
                    hasDangerShapeId = true;
                    // DangerAreas gets the inverse of reverseCoOs and the shape getter from the
                    // constructor. It is added before any bounded-area primitive, so its locations
                    // come first.
                    var dangerAreas = new DangerAreas(dangerShapeIds, !reverseCoOs, _dangerAreaShapeGetter);
                    primitives.Add(dangerAreas);
                }
            }
            // Extract the bounding area w/ hmm primitive matches as a test for validity
            var areaBy = _boundedAreaRegex.Match(notamText);

            if (areaBy.Success)
            {
                var bShape = areaBy.Groups[1].Value;
                // Splitting on THENCE or THEN gives one part per leg of the boundary. For "A THEN
                // B THENCE C" the parts are A, B, C. Reversing them before building the stack puts
                // A on top, so parts are popped in text order.
                var parts = new List<string>(bShape.Split(new[] { "THENCE ", "THEN " }, StringSplitOptions.RemoveEmptyEntries));
                parts.Reverse();
                var locationParts = new Stack<string>(parts);
                var numParsed = 0;
                var totalParts = parts.Count;
                var isMultiLocationMatch = false;
                var handledRemnants = false;
                // Primitives added from here on can be discarded by the fallback below, while
                // danger-area primitives added earlier stay.
                var segmentStart = primitives.Count;
                if (parts.Count > 0) // regex split succeeded hopefully
                {
                    // first test if bounding shape is split on lines alone
                    var partNum = 0;
                    while (locationParts.Count > 0)
                    {
                        var part = locationParts.Pop();
                        var partParsed = false;
                        partNum++;
                        var remnants = "";
                        // An arc part may carry text after the arc. That remnant is pushed back so
                        // it is handled next, and totalParts grows so the count check below still
                        // balances.
                        var arc = _extractor.ExtractArc(part, out remnants);
                        if (arc != null)
                        {
                            partParsed = true;
                            numParsed++;
                            primitives.Add(arc);
                            if (!String.IsNullOrEmpty(remnants))
                            {
                                locationParts.Push(remnants);
                                totalParts++;
                            }
                        }
                        else
                        {
                            PointCollection points;

                            // double check for route
                            var route = new ThickRoute(notamText);
                            if (route.IsValid)
                            {
                                primitives.Add(route);
                                return primitives;
                            }

                            var locations = NotamShapePrimative.MultiLocationMatchRegex.Matches(part).Cast<Match>().Select(x => x);
                            if (locations.Count() > 0)
                            {
                                if (isDangerArea && !hasDangerShapeId)
                                    hasDangerShapeId = true;
                                _closeShape = _pointOfOriginRegex.IsMatch(part);
                                // Any part that yields coordinates marks the outline to be closed
                                // in GetNotamShape, whatever the point-of-origin test gave.
                                _closeShape = true;
                                // All coordinates in this one part become a single collection,
                                // with false as its second argument.
                                points = new PointCollection(locations.Select(x => x.Groups[0].Value).ToList(), false);
                                numParsed++;
                                partParsed = true;
                                primitives.Add(points);
                            }
                            else if (!partParsed && partNum == totalParts && totalParts > 1)
                            {
                                // last part is just extra for closing the shape
                                if (NotamShapePrimative.MultiLocationMatchRegex.Matches(part).Count == 0)
                                {
                                    // When the shape has more than one part, a final part with no
                                    // coordinates still counts as parsed, so trailing words after
                                    // the last leg don't force the fallback.
                                    numParsed++;
                                    partParsed = true;
                                }
                                else
                                {
                                    numParsed++;
                                    partParsed = true;
                                    handledRemnants = true;
                                }
                            }
                        }
                    }

                    // A part that was not an arc, not coordinates and not that final remnant
                    // leaves numParsed short, and the bounded text is then reread below.
                    if (numParsed == totalParts || handledRemnants)
                    {
                        return primitives;
                    }

                }
                // The fallback drops every primitive from this bounded area, arcs included, and
                // joins all coordinates found anywhere in it into one collection. If the text has
                // no coordinates at all, reading goes on to the thick-route check.
                primitives.RemoveRange(segmentStart, primitives.Count - segmentStart);
                // All this does is guess where the lines should be - not reliable at all
                var matchVariables = NotamShapePrimative.MultiLocationMatchRegex.Matches(bShape).Cast<Match>().Select(x => x);
                if (matchVariables.Count() > 0)
                {
                    var points = new PointCollection(matchVariables.Select(x => x.Groups[0].Value).ToList(), false);
                    if (points.IsValid)
                        primitives.Add(points);
                    return primitives;
                }
            }

            // Check for thickroute

            var thickRoute = new ThickRoute(notamText);
            if (thickRoute.IsValid)
            {
                primitives.Add(thickRoute);
                return primitives;
            }

            var allLocationParts = NotamShapePrimative.MultiLocationMatchRegex.Matches(notamText).Cast<Match>().Select(x => x);
            var locationParts2 = NotamShapePrimative.MultiLocationMatchRegex2.Matches(notamText).Cast<Match>().Select(x => x);

            var boundedByText = _boundedByRegex.Match(notamText);

            // Coordinates written with the hemisphere letter first are not parsed. Their presence
            // ends reading with no point collection, even if ordinary coordinates also appear.
            if (locationParts2.Count() > 0)
            {
                Console.WriteLine("Got reverse co-ords\n" + notamText);
                // These have the N/S E/W in the wrong order
                return primitives;
            }



            if (allLocationParts.Count() > 0)
            {
                // Every coordinate in the whole text forms one collection. The second argument is
                // true only when BOUNDED BY appears somewhere.
                var points = new PointCollection(allLocationParts.Select(x => x.Groups[0].Value).ToList(), boundedByText.Success);
                if (points.IsValid)
                    primitives.Add(points);
                return primitives;
            }

            return primitives;
        }
    }
}
