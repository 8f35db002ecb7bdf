/*
 * Wraps a DateTime with explicit conversions in both directions. The parameterless constructor and
 * Now both take the current local time.
 */
using System;
using Foundation;

namespace Foundation
{
	/// <summary>
	/// ns date.
	/// </summary>
	public class NSDate
	{
		public DateTime DateTime;
        public static NSDate Now { get
            {
                return new NSDate { DateTime = DateTime.Now };
            }
        }

		public NSDate (DateTime dt)
		{
			DateTime = dt;
		}

		public NSDate ()
		{
			DateTime = DateTime.Now;
		}

		public static explicit operator NSDate (DateTime dt)
		{
			return new NSDate (dt);
		}
		public static explicit operator DateTime (NSDate d)
		{
			// d must not be null.
			return d.DateTime;
		}
	}
}
