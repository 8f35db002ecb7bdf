/*
 * Starts actions as thread-pool tasks through the task factory and runs per-item actions in
 * parallel. It logs a running count of dispatched tasks to the console.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Garvelin.Threading
{
    public class PlatformDispatch
    {
        public static void DispatchAsync(PlatformDispatchPriority priority, Action task)
        {
            // The task is started without waiting, so DispatchAsync can return before the action
            // has run.
            Task.Factory.StartNew(task);
            Console.WriteLine("TC" + ++_taskCount);
        }

        private static int _taskCount;
        
        public static void ParallelForEach<T>(ICollection<T> collection, Action<T> action)
        {
            // Blocks until the action has run for every element.
            Parallel.ForEach(collection, action);
        }
    }
}
