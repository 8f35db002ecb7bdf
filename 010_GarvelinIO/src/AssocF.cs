namespace Garvelin.IO
{
    /// <summary>
    /// Shlwapi ASSOCF flags for AssocQueryString.
    /// </summary>
    public enum AssocF : uint
    {
        Verify = 0x40,
    }
}
