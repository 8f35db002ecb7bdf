using System;
using System.Threading.Tasks;

namespace Garvelin.Components.Common.Services
{
    /// <summary>
    /// Task Launcher Service
    /// </summary>
    public interface ITaskLauncherService
    {
        /// <summary>
        /// Launch a task with options. This is the main entry point to launch a task.
        /// </summary>
        /// <param name="task">The task going to be launched</param>
        /// <param name="option">Enum for calling thread, Ui main thread, or a new thread running in background.</param>
        /// <param name="callerInfo">The info about who called this method. This is for debugging need.</param>
        void LaunchTask(Func<Task> task, TaskLaunchOption option = TaskLaunchOption.CallerThread, string callerInfo = null);


        /// <summary>
        /// Launch an action. This is the main entry point to launch an action.
        /// </summary>
        /// <param name="action">The action to be launched.</param>
        /// <param name="option">Enum for calling thread, Ui main thread, or a new thread running in background.</param>
        /// <param name="callerInfo">The info about who called this method. This is for debugging need.</param>
        void LaunchAction(Action action, TaskLaunchOption option = TaskLaunchOption.CallerThread, string callerInfo = null);
    }
}
