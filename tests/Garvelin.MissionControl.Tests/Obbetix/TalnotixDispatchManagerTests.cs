/*
 * Tests the timing rules of the dispatch manager. RunLast keeps only the newest job waiting for a
 * key until its delay passes. A job queued while the key's job is running still runs afterwards.
 * RunAsync skips a job whose abort flag is set before its delay ends. The sleeps fix the order of
 * events, so the class sits in the blocking-calls collection.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Garvelin.Components.Common;
using Talnotix.Core;
using Xunit;

namespace Garvelin.MissionControl.Tests.Obbetix
{
    [Collection(BlockingCallsCollection.Name)]
    public class TalnotixDispatchManagerTests
    {
        [Fact]
        public void RunLastRunsOnlyTheLatestJobForAKey()
        {
            var dispatch = new TalnotixDispatchManager(new TalnotixCoreContext());
            var ran = new ConcurrentQueue<int>();

            for (var i = 1; i <= 3; i++)
            {
                var job = i;
                // Each call comes within the 1000 ms delay and replaces the job waiting for the
                // key, so only job 3 runs, about a second after the last call.
                dispatch.RunLast("map refresh", abort => ran.Enqueue(job), 1000);
                Thread.Sleep(50);
            }
            Thread.Sleep(2500);

            Assert.Equal(new[] { 3 }, ran.ToArray());
            // Once the key has been used with a 1000 ms delay, asking for it again with 50 ms
            // throws ArgumentException.
            Assert.Throws<ArgumentException>(() => dispatch.RunLast("map refresh", abort => { }, 50));
        }

        [Fact]
        public void RunLastCalledWhileTheJobForItsKeyRunsRunsTheNewJobToo()
        {
            var dispatch = new TalnotixDispatchManager(new TalnotixCoreContext());
            var ran = new ConcurrentQueue<int>();

            // Job 1 starts after 100 ms and then sleeps 600 ms. Job 2 is queued at about 300 ms,
            // while job 1 is still running, and runs after it.
            dispatch.RunLast("map refresh", abort => { ran.Enqueue(1); Thread.Sleep(600); }, 100);
            Thread.Sleep(300);
            dispatch.RunLast("map refresh", abort => ran.Enqueue(2), 100);
            Thread.Sleep(1500);

            Assert.Equal(new[] { 1, 2 }, ran.ToArray());
        }

        [Fact]
        public void AbortedJobDoesNotRun()
        {
            var dispatch = new TalnotixDispatchManager(new TalnotixCoreContext());
            var cancel = new TalnotixAbort();
            var ran = false;

            dispatch.RunAsync(abort => ran = true, 1000, cancel);
            // Set well inside the 1000 ms delay, so the job is dropped before it would start.
            cancel.AbortNow = true;
            Thread.Sleep(1500);

            Assert.False(ran);
        }
    }
}
