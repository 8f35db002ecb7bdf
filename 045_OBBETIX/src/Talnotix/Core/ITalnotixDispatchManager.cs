using System;
using System.Threading.Tasks;

namespace Talnotix.Core
{
	/// <summary>
	/// Job scheduling; TalnotixAbort cancels and timeoutS of 0 is passed through as the default.
	/// </summary>
	public interface ITalnotixDispatchManager
	{
		void Sleep( int delayMs );

		void RunSync( Func<Task> job );

		void RunAsync( Action<TalnotixAbort> job, int delayMs = 100, TalnotixAbort cancel = null, int timeoutS = 0, string name = null );

		/// <summary>
		/// Keyed by object so repeated calls with the same key can be collapsed to the latest.
		/// </summary>
		void RunLast(
			object key,
			Action<TalnotixAbort> job = null,
			int delayMs = 300,
			TalnotixAbort cancel = null,
			string name = null );

		/// <summary>
		/// Period is in seconds, unlike the millisecond delays of the other methods.
		/// </summary>
		void RunPeriodic( Action<TalnotixAbort> job, int delayS, TalnotixAbort cancel = null, int timeoutS = 0, string name = null );
	}
}
