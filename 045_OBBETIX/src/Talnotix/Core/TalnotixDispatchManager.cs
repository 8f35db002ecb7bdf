/*
 * Schedules callbacks on thread-pool tasks in three ways: a one-shot run after a delay, a keyed
 * run where only the latest job runs once calls for that key stop, and a run that repeats at a
 * fixed interval. Every scheduled job is recorded in one dictionary guarded by one lock, and the
 * dump methods read that dictionary to report counts and details. Each worker removes its own
 * entry when it finishes, except while the context reports it is terminating. Job exceptions go to
 * the context's error handling and are rethrown only when HandleUnexpected declines them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Common;

namespace Talnotix.Core
	{
	public class TalnotixDispatchManager: ITalnotixDispatchManager
		{
		private ITalnotixContext _actx;

		public string Tag { get; }
		public bool DebugModule { get; set; }

		#region Health

		private enum JobKind { Async, RunLast, Periodic }

		/// <summary>
		/// One scheduled job; for RunLast the same holder is reused across calls with one key, and
		/// its fields are rewritten under the lock while its worker runs.
		/// </summary>
		private class JobHolder
			{
			public object Key;
			public JobKind Kind;
			public Action<TalnotixAbort> JobAction;
			public DateTime StartedStamp;
			public int DelayMs;
			public TalnotixAbort Cancel;
			public string Name;

			/// <summary>
			/// Volatile because the RunLast worker reads and clears it outside the lock while
			/// callers reset it inside the lock; a nonzero value after a wait means another call
			/// arrived.
			/// </summary>
			public volatile int RemainingMs;
			public int TimeoutMs;
			}

		/// <summary>
		/// Async and periodic jobs are keyed by a fresh object, so they never collide; RunLast jobs
		/// use the caller's key.
		/// </summary>
		private Dictionary<object, JobHolder> _jobs = new Dictionary<object, JobHolder>();
		private object _jobsLock = new object();

		#endregion

		#region Init

		public TalnotixDispatchManager(ITalnotixContext actx, string tag = "Dispatch")
			{
			// A null context is rejected at construction because every method validates and logs
			// through it.
			_actx = actx ?? throw new ArgumentException();
			Tag = tag;
			}

		#endregion

		#region Dump

		public string GetSummaryStr()
			{
			int cAsync = 0;
			int cRunLast = 0;
			int cPeriodic = 0;

			lock (_jobsLock)
				{
				foreach (var pair in _jobs)
					{
					switch (pair.Value.Kind)
						{
						case JobKind.Async: cAsync++; break;
						case JobKind.RunLast: cRunLast++; break;
						case JobKind.Periodic: cPeriodic++; break;
						// A kind other than the three defined ones throws while the lock is still
						// held.
						default: throw new ArgumentException();
						}
					}
				}

			return $"{Tag} Summary: Async: {cAsync} RunLast: {cRunLast} Periodic: {cPeriodic}";
			}

		public string GetDetailsStr()
			{
			int index = 1;
			StringBuilder sb = new StringBuilder();

			lock (_jobsLock)
				{
				foreach (var pair in _jobs)
					{
					// The index is 1-based and follows the dictionary's enumeration order.
					sb.AppendLine($"{index++}: {pair.Value.Kind} {pair.Value.StartedStamp} {pair.Value.DelayMs}ms {pair.Value.Name}");
					}
				}

			return sb.ToString();
			}

		#endregion

		#region Sleep

		public void Sleep(int delayMs)
			{
			// Blocks the calling thread for the whole delay.
			Task.Delay(delayMs).Wait();
			}

		#endregion

		#region RunSync

		public void RunSync(Func<Task> job)
			{
			// Runs the job on the thread pool and blocks until it finishes; a failure surfaces
			// from Wait wrapped in an AggregateException.
			Task.Run(async () =>
				{
				await job();
				}).Wait();
			}

		#endregion

		#region RunAsync

		public static int AsyncMaxDelayMs { get; } = 3600000;
		public static int AsyncMaxTimeoutS { get; } = 3600;

		public void RunAsync(Action<TalnotixAbort> job, int delayMs = 100, TalnotixAbort cancel = null, int timeoutS = 0, string name = null)
			{
			_actx.ValidateParam(job, nameof(job));
			_actx.ValidateParam(delayMs, nameof(delayMs), 0, AsyncMaxDelayMs);
			_actx.ValidateParam(timeoutS, nameof(timeoutS), 0, AsyncMaxTimeoutS);

			lock (_jobsLock)
				{
				// A fresh object key gives each call its own entry, so the same job can be queued
				// more than once.
				object key = new object();

				// The largest accepted timeoutS, 3600, gives 3,600,000 ms, which fits in an int.
				JobHolder holder = new JobHolder
					{
					Key = key,
					Kind = JobKind.Async,
					StartedStamp = _actx.NowUtc(),
					JobAction = job,
					DelayMs = delayMs,
					TimeoutMs = timeoutS * 1000,
					Cancel = cancel ?? new TalnotixAbort(),
					Name = name
					};
				_jobs.Add(key, holder);

				Task.Run(() =>
					{
					RunAsyncInner(holder);
					// Removal is skipped while terminating, so entries stay in the dictionary at
					// shutdown.
					if (_actx.IsTerminating)
						return;

					lock (_jobsLock)
						{
						_jobs.Remove(holder.Key);
						}
					});
				}
			}

		private void RunAsyncInner(JobHolder holder)
			{
			try
				{
				Task.Delay(holder.DelayMs).Wait();
				// The terminating and abort checks come after the delay, so a job cancelled during
				// the wait never starts.
				if (_actx.IsTerminating)
					return;

				if (!holder.Cancel.AbortNow)
					{
					if (holder.TimeoutMs > 0)
						{
						using (var source = new CancellationTokenSource(holder.TimeoutMs))
							{
							holder.JobAction(holder.Cancel);
							}
						}
					else
						{
						holder.JobAction(holder.Cancel);
						}
					}
				}
			catch (OperationCanceledException ex)
				{
				_actx.Error($"RunAsyncInner: timeout: {holder.TimeoutMs} tag: {holder.Name}", ex, Tag);
				}
			catch (Exception ex)
				{
				// Other exceptions go to HandleUnexpected; when it returns false the exception is
				// rethrown and faults the worker task.
				if (!_actx.HandleUnexpected("RunAsyncInner: " + holder.Name, ex, Tag))
					throw;
				}
			}

		#endregion

		#region RunLast

		public static int RunLastMinDelayMs { get; } = 100;
		public static int RunLastMaxDelayMs { get; } = 5000;

		public void RunLast(object key, Action<TalnotixAbort> job, int delayMs = 300, TalnotixAbort cancel = null, string name = null)
			{
			_actx.ValidateParam(key, nameof(key));
			_actx.ValidateParam(job, nameof(job));
			_actx.ValidateParam(delayMs, nameof(delayMs), RunLastMinDelayMs, RunLastMaxDelayMs);

			lock (_jobsLock)
				{
				bool firstTime = false;
				// The first call for a key creates the holder and its only worker; later calls
				// while it exists just rewrite the job, delay and remaining time.
				if (!_jobs.TryGetValue(key, out JobHolder holder))
					{
					holder = new JobHolder() {	Key = key, Kind = JobKind.RunLast, StartedStamp = _actx.NowUtc()	};
					_jobs.Add(key, holder);
					firstTime = true;
					}

				holder.RemainingMs = holder.DelayMs;
				holder.JobAction = job;
				// Resetting RemainingMs restarts the wait: with delayMs 300 and calls at 0 ms and
				// 200 ms, the first wait ends at 300, finds 300 remaining, waits again and runs
				// the second call's job at about 600 ms.
				holder.DelayMs = holder.RemainingMs = delayMs;   // first & last
				holder.Cancel = cancel ?? new TalnotixAbort();
				holder.Name = name;

				if (firstTime)
					{
					Task.Run(() =>
						{
						RunLastInner(holder);
						});
					}
				}
			}

		private void RunLastInner(JobHolder holder)
			{
			try
				{
				while (holder.RemainingMs > 0 && !holder.Cancel.AbortNow && !_actx.IsTerminating)
					{
					// Taking and zeroing the remaining time means a call made during the wait
					// shows up afterwards as a nonzero value.
					int delayMs = holder.RemainingMs;
					holder.RemainingMs = 0;
					Task.Delay(delayMs).Wait();
					// Once the wait is over the entry is released under the lock, so a later call
					// with the same key starts a new holder and worker.
					if (holder.RemainingMs == 0 && !_actx.IsTerminating)
						{
						lock (_jobsLock)
							{
							// Checked again under the lock because a call may reset the time
							// between the outer check and taking the lock; in that case the entry
							// stays and the loop waits again.
							if (holder.RemainingMs == 0)
								_jobs.Remove(holder.Key);
							}
						}
					}

				try
					{
					// Abort and termination are checked again, since either may have been set
					// during the last wait.
					if (!holder.Cancel.AbortNow && !_actx.IsTerminating)
						{
						holder.JobAction(holder.Cancel);
						}
					}
				catch (Exception ex)
					{
					if (!_actx.HandleUnexpected("RunLast: " + holder.Name, ex, Tag))
						throw;
					}

				// If the wait ended early the entry may still be here; it is removed only while it
				// still belongs to this holder, so a newer holder for the same key is kept.
				if (!_actx.IsTerminating)
					{
					lock (_jobsLock)
						{
						if (_jobs.TryGetValue(holder.Key, out JobHolder current) && current == holder)
							_jobs.Remove(holder.Key);
						}
					}
				}
			catch (Exception ex)
				{
				if (!_actx.HandleUnexpected("RunLast", ex, Tag))
					throw;
				}
			}

		#endregion

		#region RunPeriodic

		public static int PeriodicMinDelayS { get; } = 1;
		public static int PeriodicMaxDelayS { get; } = 86400;
		public static int PeriodicMaxTimeoutS { get; } = 3600;

		public void RunPeriodic(Action<TalnotixAbort> job, int delayS, TalnotixAbort cancel = null, int timeoutS = 0, string name = null)
			{
			_actx.ValidateParam(job, nameof(job));
			_actx.ValidateParam(delayS, nameof(delayS), PeriodicMinDelayS, PeriodicMaxDelayS);
			_actx.ValidateParam(timeoutS, nameof(timeoutS), 0, PeriodicMaxTimeoutS);

			lock (_jobsLock)
				{
				// A fresh object key gives each periodic job its own entry and worker.
				object key = new object();
				if (!_jobs.TryGetValue(key, out JobHolder holder))
					{
					// The largest accepted delayS, 86400, gives 86,400,000 ms, which fits in an
					// int.
					holder = new JobHolder()
						{
						Key = key,
						Kind = JobKind.Periodic,
						StartedStamp = _actx.NowUtc(),
						JobAction = job,
						DelayMs = delayS * 1000,
						TimeoutMs = timeoutS * 1000,
						Cancel = cancel ?? new TalnotixAbort(),
						Name = name
						};
					_jobs.Add(key, holder);
					Task.Run(() =>
						{
						RunPeriodicInner(holder);
						});
					}
				else
					throw new ArgumentException();
				}
			}

		private void RunPeriodicInner(JobHolder holder)
			{
			try
				{
				while (!holder.Cancel.AbortNow && !_actx.IsTerminating)
					{
					// The wait comes before each run, so the first run happens one full interval
					// after scheduling.
					Task.Delay(holder.DelayMs).Wait();
					try
						{
						if (!holder.Cancel.AbortNow && !_actx.IsTerminating)
							{
							if (holder.TimeoutMs > 0)
								{
								using (var source = new CancellationTokenSource(holder.TimeoutMs))
									{
									holder.JobAction(holder.Cancel);
									}
								}
							else
								{
								holder.JobAction(holder.Cancel);
								}
							}
						}
					catch (OperationCanceledException ex)
						{
						_actx.Error($"RunPeriodicInner: timeout: {holder.TimeoutMs} tag: {holder.Name}", ex, Tag);
						}
					catch (Exception ex)
						{
						// Errors from a single run are handled here so the loop continues; it ends
						// only on abort, on termination or on a rethrow.
						if (!_actx.HandleUnexpected("RunPeriodicInner: " + holder.Name, ex, Tag))
							throw;
						}
					}

				// Once the loop ends on abort, the entry is removed unless the context is
				// terminating.
				if (!_actx.IsTerminating)
					{
					lock (_jobsLock)
						{
						_jobs.Remove(holder.Key);
						}
					}
				}
			catch (Exception ex)
				{
				if (!_actx.HandleUnexpected("RunPeriodicInner", ex, Tag))
					throw;
				}
			}

		#endregion
		}
	}
