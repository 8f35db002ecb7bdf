/*
 * Connection states with fixed values 0 to 4; Failed comes after Ready.
 */
namespace Garvelin.Components.Common
{
    /// <summary>
    /// State
    /// </summary>
    public enum State
    {
        NotReady = 0,
        GettingReady = 1,
        Connecting = 2,
        Ready = 3,
        Failed = 4
    };
}
