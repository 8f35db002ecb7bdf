/*
 * Fixed layout at the start of a secured archive: four magic bytes and two lengths, twelve bytes
 * in all, from which the content and password offsets are derived.
 */
using System.Text;

namespace Garvelin.Security.ArchiveReader
{
    internal unsafe struct SecurityHeader
    {
        public static readonly int Size = sizeof(SecurityHeader);
        public static readonly byte[] MagicBytes = Encoding.UTF8.GetBytes("ABSA");

        private byte Magic0;
        private byte Magic1;
        private byte Magic2;
        private byte Magic3;

        public uint ContentLength;
        public uint PasswordLength;

        public uint ContentStart => (uint)Size;
        /// <summary>
        /// With a ContentLength of 1000, the content fills bytes 12 to 1011 and the password starts
        /// at byte 1012.
        /// </summary>
        public uint PasswordStart => (uint)(Size + ContentLength);

        public void GenerateMagicNumber()
        {
            Magic0 = MagicBytes[0];
            Magic1 = MagicBytes[1];
            Magic2 = MagicBytes[2];
            Magic3 = MagicBytes[3];
        }

        public bool IsMagicNumberValid => Magic0 == MagicBytes[0] && Magic1 == MagicBytes[1] &&
                                          Magic2 == MagicBytes[2] && Magic3 == MagicBytes[3];
    }
}
