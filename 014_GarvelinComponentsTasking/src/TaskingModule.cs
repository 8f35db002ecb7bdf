/*
 * Registers TaskingService as the single ITaskingService in a Unity container and records that
 * registration in IsActive.
 */
using Unity;

namespace Garvelin.Components.Tasking
{
    public static class TaskingModule
    {
        public static bool IsActive { get; private set; }

        public static void AddTasking(this IUnityContainer container)
        {
            container.RegisterSingleton<ITaskingService, TaskingService>();
            IsActive = true;
        }
    }
}
