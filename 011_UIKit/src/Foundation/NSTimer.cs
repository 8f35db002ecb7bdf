/*
 * Wraps a System.Threading.Timer that calls the supplied action with this instance, either once
 * after the delay or repeatedly at that interval. The action runs on a thread-pool thread.
 * Invalidate or Dispose stops it by disposing the timer.
 */
using System;
using System.Threading;

namespace Foundation
{
	/// <summary>
	/// ns timer.
	/// </summary>
	public class NSTimer : IDisposable
	{
		private readonly Timer _timer;
		private readonly Action<NSTimer> _action;

		public static NSTimer CreateRepeatingScheduledTimer (double seconds, Action<NSTimer> action)
		{
			return new NSTimer (seconds, action, true);
		}

		public static NSTimer CreateScheduledTimer (double seconds, Action<NSTimer> action)
		{
			return new NSTimer (seconds, action, false);
		}

		private NSTimer (double seconds, Action<NSTimer> action, bool repeating)
		{
			_action = action;
			// Seconds become rounded milliseconds, so 0.25 gives 250. The one-shot form passes an
			// infinite period, so it fires only once.
			if (repeating)
				_timer = new Timer (TimerCallback, null, (int)Math.Round (1000 * seconds), (int)Math.Round (1000 * seconds));
			else 
				_timer = new Timer(TimerCallback, null, (int)Math.Round(1000 * seconds), System.Threading.Timeout.Infinite);
		}

		public void Dispose ()
		{
			Invalidate ();
		}

		private void TimerCallback (object stateInfo)
		{
			_action (this);
		}

		private void _timer_Tick (object sender, EventArgs e)
		{
			_action (this);
		}

		public void Invalidate ()
		{
			_timer.Dispose ();
			IsValid = false;
		}

		/// <summary>
		/// Only Invalidate clears this, so a one-shot timer still reports true after it has fired.
		/// </summary>
		public bool IsValid { get; private set; } = true;
	}
}
