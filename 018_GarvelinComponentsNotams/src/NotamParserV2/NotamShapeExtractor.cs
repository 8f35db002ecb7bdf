/*
 * Recognises circle and arc wording in NOTAM text using ordered regular expressions, and builds
 * the matching shape primitive from the captured groups. ExtractCircle and ExtractArc each try
 * their patterns in a fixed order and return the first hit, or null when none matches. ExtractArc
 * also returns, through remnants, the trimmed text after the arc, so a caller can read it as the
 * next part of an outline. The patterns are static and compiled, and the class holds no other
 * state.
 */
using System;
using System.Text.RegularExpressions;

namespace Garvelin.Components.Notams.NotamParserV2
{
    public class NotamShapeExtractor
    {
        /// <summary>
        /// Groups are radius, unit word and centre. In the coordinate pattern, six latitude digits,
        /// one optional character of any kind and more digits come before N or S, then six or seven
        /// longitude digits in the same form come before E or W.
        /// </summary>
        static Regex _circleRadiusCentreRegex = new Regex(
            @"AREA\s+(?:DEFINED\s+AS).*?(\d+(?:\.\d+)?)\s?([A-Z]+)\s+RADIUS.*?(\d{6}.?\d*[NS]\s*\d{6,7}.?\d*[EW])",
            RegexOptions.Compiled);

        static Regex _circleRadiusCentreRegex2 = new Regex(
                @"(\d+(?:\.\d+)?)\s?([A-Z]+)\s+RADIUS .*?(\d{6}.?\d*[NS]\s*\d{6,7}.?\d*[EW])",
            RegexOptions.Compiled);

        /// <summary>
        /// The centre comes first here, so the groups are centre, radius and unit, in a different
        /// order from the other circle patterns.
        /// </summary>
        static Regex _circleCentreRadiusRegex = new Regex(
                @"CIRCLE\s+CENTERED\s+ON.*((?:\d{6}.?\d*)(?:[NS])\s*(?:\d{6,7}.?\d*)(?:[EW])).*?(\d+)(\w{1,2})\s+RADIUS",
            RegexOptions.Compiled);

        static Regex _circleRound = new Regex(
                @"(\d+(?:\.\d+)?)\s?([A-Z]+)\s+ROUND.*?(\d{6}.?\d*[NS]\s*\d{6,7}.?\d*[EW])",
            RegexOptions.Compiled);

        static Regex _circleCenteredRegex2 = new Regex(
                @"CIRCLE RADIUS\s(\d+(?:\.\d+)?)\s?([A-Z]+)\s+(?:CENTERED ON|CENTRE).*?(\d{6}.?\d*[NS]\s*\d{6,7}.?\d*[EW])",
            RegexOptions.Compiled);

        static Regex _circleCenteredRegex3 = new Regex(
                @"WI (?:A )?RADIUS(?: OF)?\s(\d+(?:\.\d+)?)\s?([A-Z]+)\s+(?:CENTERED ON|CENTRE|OF).*?(\d{6}.?\d*[NS]\s*\d{6,7}.?\d*[EW])",
            RegexOptions.Compiled);

        static Regex _circleCenteredRegex4 = new Regex(
                @"AREA AS FLW:\s?RADIUS(?: OF)?\s(\d+(?:\.\d+)?)\s?([A-Z]+)\s+(?:CENTERED|CENTRE|OF).*?(\d{6}.?\d*[NS]\s*\d{6,7}.?\d*[EW])",
            RegexOptions.Compiled);

        /// <summary>
        /// Five groups: direction, radius in NM, then three coordinates passed on as centre, from
        /// and to, with any trailing text last. "[^1-9]" skips the filler words between numbers;
        /// it also accepts zeros, so the one before the radius is lazy to keep a leading zero.
        /// </summary>
        static Regex _arcFromPointToPointRegex = new Regex(
                @"((?:ANTI|COUNTER)?-?\s*(?:CLOCKWISE)).+CIRCLE[^1-9]+?(\d+(?:\.\d+)?)\s*NM[^1-9]+(\d{6}.?\d*[NS]\s+\d{6,7}.?\d*[EW])[^1-9]+(\d{6}.?\d*[NS]\s+\d{6,7}.?\d*[EW])[^1-9]+(\d{6}.?\d*[NS]\s+\d{6,7}.?\d*[EW])[^A-Z0-9]*(.*)",
            RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Groups are direction, radius, centre and end point, with trailing text in group 5. The
        /// start of the arc is whatever location precedes it in the outline.
        /// </summary>
        static Regex _arcFromCurrentToPointRegex = new Regex(
                @"((?:ANTI|COUNTER)?-?\s*(?:CLOCKWISE)).+ARC\s+OF\s+A\s+CIRCLE[^1-9]*?(\d+(?:\.\d+)?)\s*NM\s+CENT(?:RE|ERE)D\s+ON\s+(\d{6}.?\d*[NS]\s+\d{6,7}.?\d*[EW])\s+TO\s+(\d{6}.?\d*[NS]\s+\d{6,7}.?\d*[EW])(.*)",
            RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Matches arcs that close the outline. Groups are direction, radius, centre and the rest,
        /// and one bracketed token must sit between the centre and TO THE POINT OF ORIGIN.
        /// </summary>
        static Regex _arcFromCurrentToFirstRegex = new Regex(
                @"((?:ANTI|COUNTER)?-?\s*(?:CLOCKWISE))[^1-9]*?(\d+(?:\.\d+)?).+ARC\s+CENT(?:RE|ERE)D\s+(?:ON|AT)\s+(\d{6}.?\d*[NS]\s*\d{6,7}.?\d*[EW])\s+\(\S*\)\s+TO\s+THE\s+POINT\s+OF\s+ORIGIN(.*)",
            RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// This differs from the pattern above by needing a bracketed token after the centre and a
        /// coordinate after TO, and it fills the same five groups as the other ArcTo pattern.
        /// </summary>
        static Regex _arcFromCurrentToPointRegex2 = new Regex(
@"((?:ANTI|COUNTER)?-?\s*(?:CLOCKWISE))[^1-9]*?(\d+(?:\.\d+)?).+ARC\s+CENT(?:RE|ERE)D\s+(?:ON|AT)\s+(\d{6}.?\d*[NS]\s*\d{6,7}.?\d*[EW])\s+\(\S*\)\s+TO\s+(\d{6}.?\d*[NS]\s*\d{6,7}.?\d*[EW])(.*)",
System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline);

        public CircleAtLocation ExtractCircle(string notamText)
        {
            var m = _circleRadiusCentreRegex.Match(notamText);
            if (m.Success)
            {
                // RadiusFirst tells CircleAtLocation that the groups arrive as radius, unit and
                // centre.
                return new CircleAtLocation(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, CircleAtLocation.CircleType.RadiusFirst);
            }
            m = _circleRadiusCentreRegex2.Match(notamText);
            if (m.Success)
            {
                // This looser pattern needs no AREA DEFINED AS prefix. Text holding more than one
                // coordinate is refused, and null is returned without trying the later patterns.
                if (NotamShapePrimative.MultiLocationMatchRegex.Matches(notamText).Count > 1)
                {
                    Console.WriteLine("CircleRadius2 Rejecting " + notamText + "\n");
                    return null;
                }
                return new CircleAtLocation(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, CircleAtLocation.CircleType.RadiusFirst);
            }
            m = _circleRound.Match(notamText);
            if (m.Success)
            {
                return new CircleAtLocation(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, CircleAtLocation.CircleType.RadiusFirst);
            }

            m = _circleCenteredRegex2.Match(notamText);
            if (m.Success)
            {
                return new CircleAtLocation(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, CircleAtLocation.CircleType.RadiusFirst);
            }
            m = _circleCenteredRegex3.Match(notamText);
            if (m.Success)
            {
                return new CircleAtLocation(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, CircleAtLocation.CircleType.RadiusFirst);
            }
            m = _circleCenteredRegex4.Match(notamText);
            if (m.Success)
            {
                return new CircleAtLocation(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, CircleAtLocation.CircleType.RadiusFirst);
            }
            // This pattern is tried last, so any radius-first wording in the same text takes
            // precedence.
            m = _circleCentreRadiusRegex.Match(notamText);
            if (m.Success)
            {
                return new CircleAtLocation(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, CircleAtLocation.CircleType.CentreFirst);
            }
            return null;
        }

        public NotamShapePrimative ExtractArc(string notamText, out string remnants)
        {
            // The first match wins, so a part is read by one pattern at most. The order is to
            // origin, bracketed token to point, to point, then point to point.
            var m = _arcFromCurrentToFirstRegex.Match(notamText);
            if (m.Success)
            {
                var arc = new ArcToOrigin(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value);
                remnants = m.Groups[4].Value.Trim();
                return arc;
            }
            m = _arcFromCurrentToPointRegex2.Match(notamText);

            if (m.Success)
            {
                var arc = new ArcTo(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, m.Groups[4].Value);
                remnants = m.Groups[5].Value.Trim();
                return arc;
            }

            m = _arcFromCurrentToPointRegex.Match(notamText);

            if (m.Success)
            {
                var arc = new ArcTo(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, m.Groups[4].Value);
                remnants = m.Groups[5].Value.Trim();
                return arc;
            }

            m = _arcFromPointToPointRegex.Match(notamText);
            if (m.Success)
            {
                var arc = new ArcFromTo(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, m.Groups[4].Value, m.Groups[5].Value);
                remnants = m.Groups[6].Value.Trim();
                return arc;
            }
            // With no match, remnants is empty, so the caller has nothing to push back.
            remnants = "";
            return null;
        }
    }
}
