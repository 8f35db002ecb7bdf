namespace Garvelin.IO.Archive
{
    /// <summary>
    /// The fixed-size header at the start of every archive. It only says where the table of
    /// ArchiveContentHeader entries starts; the table runs from there to the end of the file.
    /// </summary>
    public unsafe struct ArchiveHeader
    {
        public static readonly int Size = sizeof(ArchiveHeader);

        public uint ContentTableOffset;

        public static ArchiveHeader Create(uint contentTableOffset)
        {
            return new ArchiveHeader { ContentTableOffset = contentTableOffset };
        }
    }
}
