using System.Collections.Generic;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.DataAccess.Notams
{
	/// <summary>
	/// A source of NOTAMs, such as the NOTAM table of the aviation database.
	/// </summary>
	public interface INotamMapper
	{
		/// <summary>
		/// All NOTAMs, or those the filter keeps when one is given.
		/// </summary>
		IList<INOTAM> GetAllNotam(NotamFilters filter);
	}
}
