/*
 * Error categories carried by TaskingServiceException; Unknown is zero, so it is also the default
 * value.
 */
namespace Garvelin.Components.Tasking
{
    public enum TaskingServiceError
    {
        Unknown = 0,
        Authorization = 1,
        Permission = 2,
    }
}
