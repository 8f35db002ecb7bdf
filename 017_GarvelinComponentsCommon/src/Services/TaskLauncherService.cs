/*
 * Runs a task or action on the calling thread, on the main thread through the dispatcher, or on
 * the thread pool. Any caught exception goes to the onException callback together with a caller
 * description. Main-thread and background requests re-enter the same method with the CallerThread
 * option, so the delegate is run by the CallerThread branch inside its own try/catch.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Garvelin.Components.Common.Services
{
    public class TaskLauncherService : ITaskLauncherService
    {
        private readonly Action<string, Exception> _onException;
        private readonly IMainThreadDispatcher _dispatcher;
        
        public TaskLauncherService(IMainThreadDispatcher dispatcher, Action<string, Exception> onException)
        {
            _dispatcher = dispatcher;
            _onException = onException;
        }

        public async void LaunchTask(Func<Task> task, TaskLaunchOption option = TaskLaunchOption.CallerThread, string callerInfo = null)
        {
            try
            {
                // The description is built before any thread switch and passed into the nested
                // call, which then skips its own stack walk.
                callerInfo = callerInfo ?? CallerInfo("LaunchTask");

                switch (option)
                {
                    case TaskLaunchOption.CallerThread:

                        // A null task is ignored, and an option value with no matching case does
                        // nothing.
                        if (task == null) break;
                        await task();
                        break;

                    case TaskLaunchOption.MainThread:

                        _dispatcher.ExecuteOnMainThread(() => LaunchTask(task, TaskLaunchOption.CallerThread, callerInfo));
                        break;

                    case TaskLaunchOption.Background:

                        // Task.Run receives a call to this async void method, so the awaited task
                        // ends when that call returns, not necessarily when the user's task
                        // completes. The nested call's own catch reports the task's exceptions.
                        await Task.Run(() => LaunchTask(task, TaskLaunchOption.CallerThread, callerInfo));
                        break;
                }
            }
            catch (Exception e)
            {
                _onException?.Invoke(callerInfo, e);
            }
        }

        public void LaunchAction(Action action, TaskLaunchOption option = TaskLaunchOption.CallerThread, string callerInfo = null)
        {
            try
            {
                callerInfo = callerInfo ?? CallerInfo("LaunchAction");

                switch (option)
                {
                    case TaskLaunchOption.CallerThread:

                        action?.Invoke();
                        break;

                    case TaskLaunchOption.Background:

                        // This call is not awaited, so LaunchAction returns at once, and the
                        // nested call reports any exception thrown by the action.
                        Task.Run(() => LaunchAction(action, TaskLaunchOption.CallerThread, callerInfo));
                        break;

                    case TaskLaunchOption.MainThread:

                        _dispatcher.ExecuteOnMainThread(() => LaunchAction(action, TaskLaunchOption.CallerThread, callerInfo));
                        break;
                }
            }
            catch (Exception e)
            {
                _onException?.Invoke(callerInfo, e);
            }
        }

        private string CallerInfo(string message)
        {
            var method = GetCallingMethod();

            if (method == null)
            {
                return message;
            }
                
            return method.ReflectedType != null
                ? $"{message}: {method.ReflectedType.FullName}.{method.Name}"
                : $"{message}: {method.Name}";
        }

        private MethodBase GetCallingMethod()
        {
            var frames = new StackTrace().GetFrames();
            var serviceType = GetType();
            
            if (frames == null || frames.Length == 0)
            {
                return null;
            }

            // The first frame whose method has a ReflectedType other than this service's runtime
            // type is taken as the caller. This gives text such as "LaunchTask:
            // Namespace.Type.Method".
            return frames
                .Select(t => t.GetMethod())
                .FirstOrDefault(method => method.ReflectedType != serviceType);
        }
    }
}
