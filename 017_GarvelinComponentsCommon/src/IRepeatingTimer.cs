/*
 * Repeating timer contract: named, with an interval and a callback, and started or stopped but
 * never reset.
 */
namespace Garvelin.Components.Common
{
	using System;

	public interface IRepeatingTimer
	{
		float Interval { get; }
		Action Callback { get; set; }
		string Name { get; }
		void Start();
		void Stop();
	}
}
