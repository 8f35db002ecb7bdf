namespace Talnotix.Core
{
	/// <summary>
	/// Cancel flag handed to dispatched jobs; a job and its scheduler stop once AbortNow is set.
	/// </summary>
	public class TalnotixAbort
	{
		private volatile bool _abortNow;

		/// <summary>
		/// Set from any thread; read by the worker before each wait and run.
		/// </summary>
		public bool AbortNow
		{
			get { return _abortNow; }
			set { _abortNow = value; }
		}
	}
}
