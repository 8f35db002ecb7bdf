namespace Garvelin.Components.Authentication.Services;

/// <summary>
/// GetParentActivityOrWindowFunction returns object, so no platform type appears in this interface.
/// </summary>
public interface IWebBrowserParent
{
    /// <summary>
    /// Needed for Entra auth on Android - provides the Activity containing the Browser control.
    /// Do not need to invoke this everytime, only when creating the Browser control.
    /// </summary>
    object GetParentActivityOrWindowFunction();
}
