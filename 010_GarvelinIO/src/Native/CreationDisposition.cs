namespace Garvelin.IO.Native
{
    /// <summary>
    /// What CreateFile does when the file does or does not exist (Win32 values).
    /// </summary>
    public enum CreationDisposition : uint
    {
        CreateNew = 1,
        CreateAlways = 2,
        OpenExisting = 3,
        OpenAlways = 4,
        TruncateExisting = 5,
    }
}
