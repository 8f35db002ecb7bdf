namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// The serial port a device's GPS is on; each value is the port number.
    /// </summary>
    public enum ComPort
    {
        COM1 = 1,
        COM2 = 2,
        COM7 = 7
    }
}
