/*
 * Wraps a byte array, with helpers that read a whole file into one and write it back out. Save
 * reports failure through an NSError out value instead of throwing.
 */
using System;
using System.IO;
using Foundation;

namespace Foundation
{
	public class NSData : IDisposable
	{
		private byte[] _bytes;

		public NSData (byte [] bytes)
		{
			_bytes = bytes;
		}

		public void Save (string filename, bool auxiliaryFile, out NSError err)
		{
			try
			{
				File.WriteAllBytes (filename, _bytes);
				// err is null on success; on any exception it carries the caught exception.
				err = null;
			}
			catch(Exception ex)
			{
				err = new NSError () { Exception = ex };
			}
		}

		public void Dispose ()
		{
			
		}

		public static NSData FromFile (string path)
		{
			return new NSData (File.ReadAllBytes (path));
		}

		public byte [] Bytes { get { return _bytes; } }

		public static NSData FromArray (byte [] bytes)
		{
			return new NSData (bytes);
		}
	}
}
