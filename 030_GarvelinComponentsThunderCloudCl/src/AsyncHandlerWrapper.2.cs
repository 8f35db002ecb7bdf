using System;
using System.Threading.Tasks;

namespace Garvelin.Components.ThunderCloud.Client
{
	/// <summary>
	/// Adapts callback-style operations to Tasks by completing a TaskCompletionSource from the
	/// callback.
	/// </summary>
	public static class AsyncHandlerWrapper
	{
		public static Task<TResult> Wrap<TResult>(Action<Action<TResult>> asyncHandler)
		{
			// Turn callback-style async operation into TAP async operation.

			var completionSource = new TaskCompletionSource<TResult>();

			// SetResult throws if the callback fires twice. The task never completes if the
			// callback never fires, and nothing sets exceptions or cancellation.
			asyncHandler(result => completionSource.SetResult(result));

			return completionSource.Task;
		}

		public static Task<TResult> Wrap<TParam1, TResult>(Action<TParam1, Action<TResult>> asyncHandler, TParam1 param1)
		{
			// Turn callback-style async operation into TAP async operation.

			var completionSource = new TaskCompletionSource<TResult>();

			// The handler runs synchronously on the calling thread; an exception it throws
			// propagates here rather than into the task.
			asyncHandler(
				param1, 
				result => completionSource.SetResult(result)
			);

			return completionSource.Task;
		}

		public static Task<TResult> Wrap<TParam1, TParam2, TResult>(Action<TParam1, TParam2, Action<TResult>> asyncHandler, TParam1 param1, TParam2 param2)
		{
			// Turn callback-style async operation into TAP async operation.

			var completionSource = new TaskCompletionSource<TResult>();

			asyncHandler(
				param1, 
				param2, 
				result => completionSource.SetResult(result)
			);

			return completionSource.Task;
		}

		public static Task<TResult> Wrap<TParam1, TParam2, TParam3, TResult>(Action<TParam1, TParam2, TParam3, Action<TResult>> asyncHandler, TParam1 param1, TParam2 param2, TParam3 param3)
		{
			// Turn callback-style async operation into TAP async operation.

			var completionSource = new TaskCompletionSource<TResult>();

			asyncHandler(
				param1, 
				param2, 
				param3, 
				result => completionSource.SetResult(result)
			);

			return completionSource.Task;
		}
	}
}
