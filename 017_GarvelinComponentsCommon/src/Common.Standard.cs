/*
 * Contract for a named timer with an interval, a settable callback, and Start, Stop and Reset
 * calls.
 */
namespace Garvelin.Components.Common
{
	using System;

	public interface IOneShotTimer
	{
		float Interval { get; }
		Action Callback { get; set; }
		string Name { get; }
		void Start();
		void Stop();
		void Reset();
	}
}
