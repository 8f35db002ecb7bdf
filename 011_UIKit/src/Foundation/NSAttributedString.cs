using System;
using CoreText;

namespace Foundation
{
	/// <summary>
	/// A line of text with the attributes it is drawn with. Holds no native resources, so
	/// Dispose releases nothing.
	/// </summary>
	public class NSAttributedString : IDisposable
	{
		public string Line { get; private set; }

		public CTStringAttributes Attributes { get; private set; }

		public NSAttributedString (string line, CTStringAttributes attributes)
		{
			Line = line;
			Attributes = attributes;
		}

		public void Dispose ()
		{
		}
	}
}
