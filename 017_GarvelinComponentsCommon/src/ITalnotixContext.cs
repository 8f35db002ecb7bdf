/*
 * Application context offering typed service lookup, a tag, and a current-UTC clock that can be
 * set and cleared.
 */
namespace Garvelin.Components.Common
{
	using System;

	public interface ITalnotixContext
	{
		/// <summary>
		/// When the caller omits allowReturnNull, it is false.
		/// </summary>
		TService GetService<TService>(bool allowReturnNull = false);

		string Tag { get; }

        [Obsolete("Not used and will be removed soon.")]
		bool IsTerminating { get; }

		DateTime NowUtc();

		void SetNowUtc(DateTime targetUtc);

		void ClearNowUtc();
	}
}
