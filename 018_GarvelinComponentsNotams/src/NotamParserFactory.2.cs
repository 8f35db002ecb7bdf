/*
 * Hands out INotamShapeParser instances with the same danger-area shape getter passed to each;
 * GetOriginalParser builds NotamParser, while GetLatestParser and GetNewParser both build
 * NotamParserV2.
 */
using System;
using System.Collections.Generic;
using Garvelin.Components.Common;

namespace Garvelin.Components.Notams
{
    public class NotamParserFactory
    {
        public static INotamShapeParser GetOriginalParser(Func<string, List<Location>> dangerAreaShapeGetter)
        {
            return new NotamParser(dangerAreaShapeGetter);
        }

        public static INotamShapeParser GetLatestParser(Func<string, List<Location>> dangerAreaShapeGetter)
        {
            return new NotamParserV2.NotamParserV2(dangerAreaShapeGetter);
        }

        public static INotamShapeParser GetNewParser(Func<string, List<Location>> dangerAreaShapeGetter)
        {
            return new NotamParserV2.NotamParserV2(dangerAreaShapeGetter);
        }
    }
}
