namespace Garvelin.IO
{
    /// <summary>
    /// Shlwapi ASSOCSTR values: which string AssocQueryString returns.
    /// </summary>
    public enum AssocStr
    {
        Executable = 2,
    }
}
