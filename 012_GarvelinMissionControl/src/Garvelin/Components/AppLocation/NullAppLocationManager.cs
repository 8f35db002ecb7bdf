namespace Garvelin.Components.AppLocation
{
    /// <summary>
    /// The app-location manager the desktop program registers: it reports nothing.
    /// </summary>
    public class NullAppLocationManager : IAppLocationManager
    {
    }
}
