using System;

namespace PRITEDEX.Freedom.Service
{
	// Summary:
	//     Provides data for cancelable event
	public class CancelableEventArgs : EventArgs
	{
		/// <summary>
		/// Cancel starts false, so handlers must set it explicitly to request cancellation.
		/// </summary>
		public CancelableEventArgs() : base() { }

		//
		// Summary:
		//     Gets or sets a value indicating whether the event should be canceled.
		//
		// Returns:
		//     true if the event should be canceled; otherwise, false.
		public bool Cancel;
	}
}
