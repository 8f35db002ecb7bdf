/*
 * Holds a color as four float components from 0 to 1: red, green, blue and alpha. It converts to
 * and from System.Drawing colors, whose channels are bytes from 0 to 255. The byte properties
 * scale components up, and FromGdiColor scales bytes down.
 */
using System;
using SysColor = System.Drawing.Color;

namespace CoreGraphics
{
	/// <summary>
	/// cg color.
	/// ----------
	/// HACK: Used to wrape .GDI class
	/// </summary>
	public class CGColor : IDisposable
	{
		#region Private variables
		private nfloat[] _components;
		private CGColorSpace patternColorSpace;
		private CGPattern pattern;
		private nfloat[] patternComponents;
		private CGColor backgroundColour;
		private nfloat alpha;
		#endregion

		#region Public Methods
		public static CGColor FromGdiColor (SysColor color)
		{
			// Each byte is divided by 255, so a channel of 255 becomes 1 and a channel of 51
			// becomes 0.2.
			return new CGColor (color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
		}
		#endregion

		#region Constructors
		public CGColor (nfloat red, nfloat green, nfloat blue)
		{
			// Alpha defaults to 1, which is fully opaque.
			_components = new nfloat[] { red, green, blue, 1f };
		}

		public CGColor (nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
			_components = new nfloat[] { red, green, blue, alpha };
		}

		public CGColor(CGColorSpace patternColorSpace, CGPattern pattern, nfloat[] patternComponents)
		{
			this.patternColorSpace = patternColorSpace;
			this.pattern = pattern;
			this.patternComponents = patternComponents;
		}
		public CGColor(CGColor backgroundColour, nfloat alpha)
		{
			this.backgroundColour = backgroundColour;
			// The source's byte channels are scaled back into 0–1, but alpha is stored as given,
			// so it is expected to be in 0–1 already.
			_components = new nfloat[] { backgroundColour.Red / 255f, backgroundColour.Green / 255f, backgroundColour.Blue / 255f, alpha };
			this.alpha = alpha;
		}
		#endregion
		
		/// <summary>
		/// Dispose this instance. HACK: UnKnown at this stage
		/// </summary>
		public void Dispose ()
		{
		}

		#region Forward Properties
		public nfloat[] Components
		{
			get { return _components; }
		}

		public byte Red
		{
			// The cast truncates rather than rounds: a component of 0.5 gives 127.5, which becomes
			// 127.
			get { return (byte)(_components[0] * 255); }
		}

		public byte Green
		{
			get { return (byte)(_components[1] * 255); }
		}

		public byte Blue
		{
			get { return (byte)(_components[2] * 255); }
		}

		public byte Alpha
		{
			get { return (byte)(_components[3] * 255); }
		}
		#endregion

		public SysColor ToGdiColour()
		{
			// FromArgb takes alpha first, then red, green and blue.
			return SysColor.FromArgb(Alpha, Red, Green, Blue);
		}
	}
}
