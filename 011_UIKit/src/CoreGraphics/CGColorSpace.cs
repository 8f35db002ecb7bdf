using System;

namespace CoreGraphics
{
	/// <summary>
	/// cg color space.
	/// HACK: Turned into a fake class
	/// </summary>
	public class CGColorSpace : IDisposable
	{
		/// <summary>
		/// The argument is ignored. Every factory returns an empty instance.
		/// </summary>
		public static CGColorSpace CreatePattern (object o)
		{
			return new CGColorSpace ();
		}

		public void Dispose ()
		{
		}

		public static CGColorSpace CreateDeviceRGB ()
		{
			return new CGColorSpace ();
		}

		public CGColorSpace ()
		{

		}
	}
}
