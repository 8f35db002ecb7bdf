namespace Garvelin.Components.AppLocation
{
    /// <summary>
    /// The app-location service (discovery name garvelin.applocation) as the container registers
    /// it. No caller uses a member of it yet.
    /// </summary>
    public interface IAppLocationManager
    {
    }
}
