/*
 * Adapts callback-style operations to tasks. Each Wrap overload creates a TaskCompletionSource and
 * passes the caller's arguments to the handler, along with a callback that sets the result. It
 * then returns the task. The handler runs synchronously on the calling thread, so any exception it
 * throws comes out of Wrap itself rather than through the task.
 */
using System;
using System.Threading.Tasks;

namespace Garvelin.Components.ThunderCloud.Client
{
    public static class AsyncHandlerWrapper
    {
        public static Task<TResult> Wrap<TResult>(Action<Action<TResult>> asyncHandler)
        {
            var completionSource = new TaskCompletionSource<TResult>();
            // The handler must call the callback exactly once. A second call makes SetResult
            // throw, and if it is never called the returned task never completes.
            asyncHandler(result => completionSource.SetResult(result));
            return completionSource.Task;
        }

        public static Task<TResult> Wrap<TParam1, TResult>(Action<TParam1, Action<TResult>> asyncHandler, TParam1 param1)
        {
            var completionSource = new TaskCompletionSource<TResult>();
            asyncHandler(param1, result => completionSource.SetResult(result));
            return completionSource.Task;
        }

        public static Task<TResult> Wrap<TParam1, TParam2, TResult>(Action<TParam1, TParam2, Action<TResult>> asyncHandler, TParam1 param1, TParam2 param2)
        {
            var completionSource = new TaskCompletionSource<TResult>();
            asyncHandler(param1, param2, result => completionSource.SetResult(result));
            return completionSource.Task;
        }

        public static Task<TResult> Wrap<TParam1, TParam2, TParam3, TResult>(Action<TParam1, TParam2, TParam3, Action<TResult>> asyncHandler, TParam1 param1, TParam2 param2, TParam3 param3)
        {
            var completionSource = new TaskCompletionSource<TResult>();
            asyncHandler(param1, param2, param3, result => completionSource.SetResult(result));
            return completionSource.Task;
        }
    }
}
