namespace Garvelin.IO.Archive
{
    /// <summary>
    /// One entry of the archive's table: where a chunk starts and how long it is.
    /// </summary>
    public unsafe struct ArchiveContentHeader
    {
        public static readonly int Size = sizeof(ArchiveContentHeader);

        public readonly uint ContentOffset;
        public readonly uint ContentLength;

        public ArchiveContentHeader(uint contentOffset, uint contentLength)
        {
            ContentOffset = contentOffset;
            ContentLength = contentLength;
        }
    }
}
