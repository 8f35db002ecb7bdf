/*
 * Static helpers that build INotamShapeParser implementations, passing the same danger-area lookup
 * delegate to each.
 */
using System;
using System.Collections.Generic;
using Garvelin.Components.Common;
using Garvelin.Components.Notams.NotamParserV2;

namespace Garvelin.Components.Notams
{
	public class NotamParserFactory
	{
		public static INotamShapeParser GetOriginalParser(Func<string, List<Location>> dangerAreaShapeGetter)
		{
			return new NotamParser(dangerAreaShapeGetter);
		}
		/// <summary>
		/// GetLatestParser and GetNewParser build the same type, NotamParserV2.
		/// </summary>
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
