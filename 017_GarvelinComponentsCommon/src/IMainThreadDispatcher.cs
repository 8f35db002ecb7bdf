/*
 * Lets callers test whether they are on the main thread and hand it an Action, getting a bool
 * back.
 */
namespace Garvelin.Components.Common
{
	using System;

	public interface IMainThreadDispatcher
	{
		bool IsOnMainThread { get; }
		bool ExecuteOnMainThread(Action action);
	}
}
