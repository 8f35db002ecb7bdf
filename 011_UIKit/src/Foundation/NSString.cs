namespace Foundation
{
	/// <summary>
	/// ns string.
	/// HACK: used to to force implecit conversion
	/// </summary>
	public class NSString : NSObject
	{
		private string _string;

		public NSString (string str)
		{
			_string = str;
		}

		/// <summary>
		/// A null NSString converts to a null string, so the indexer's null result passes through.
		/// </summary>
		public static implicit operator string (NSString str)
		{
			if (str == null)
				return null;
			return str._string;
		}
	}
}
