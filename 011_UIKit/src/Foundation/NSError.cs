/*
 * Carries a caught Exception. LocalizedDescription returns the exception's full ToString text, so
 * Exception must be set first.
 */
using System;

namespace Foundation
{
	/// <summary>
	/// ns error.
	/// </summary>
	public class NSError
	{
		public Exception Exception { get; set; }

		public string LocalizedDescription
		{
			get
			{
				return Exception.ToString();
			}
		}

		public NSError ()
		{

		}
	}
}
