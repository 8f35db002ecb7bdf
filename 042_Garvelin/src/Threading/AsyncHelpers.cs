using System;
using System.Threading.Tasks;

namespace Garvelin.Threading
{
    public static class AsyncHelpers
    {
        /// <summary>
        /// Runs the job on a pool thread and blocks until it ends, so the caller's
        /// synchronisation context is kept out of its continuations. A fault is rethrown as the
        /// job's own exception, not an AggregateException.
        /// </summary>
        public static void RunSync(Func<Task> job)
        {
            Task.Run(job).GetAwaiter().GetResult();
        }
    }
}
